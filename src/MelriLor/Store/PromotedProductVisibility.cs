/*
 * Pairs a product identifier with an integer promotion visibility, built either from one of three
 * visibility name strings or from a raw value. It also offers checks for the visible, hidden and
 * default states.
 */
namespace MelriLor.Store
{
public class PromotedProductVisibility
    {
        /// <summary>
        /// Left unassigned, so its value is 0.
        /// </summary>
        public static  readonly int PRODUCT_DEFAULT_VISIBILITY;
        public static readonly int PRODUCT_UNKNOWN_VISIBILITY = -1;
        public static readonly int PRODUCT_VISIBLE_VISIBILITY = 1;
        public static readonly int PRODUCT_HIDDEN_VISIBILITY = 2;

        /// <summary>
        /// Unrecognised strings leave Visibility at -1; for example,
        /// "SKProductStorePromotionVisibilityHide" gives 2, so IsHidden returns true.
        /// </summary>
        public PromotedProductVisibility(string productIdentifier, string visibility)
        {
            Visibility = PRODUCT_UNKNOWN_VISIBILITY;
            if (visibility == "SKProductStorePromotionVisibilityDefault")
            {
                Visibility = PRODUCT_DEFAULT_VISIBILITY;
            }
            else if (visibility == "SKProductStorePromotionVisibilityHide")
            {
                Visibility = PRODUCT_HIDDEN_VISIBILITY;
            }
            else if (visibility == "SKProductStorePromotionVisibilityShow")
            {
                Visibility = PRODUCT_VISIBLE_VISIBILITY;
            }

            ProductId = productIdentifier;
        }

        /// <summary>
        /// Stores the value unchanged, with no range check.
        /// </summary>
        public PromotedProductVisibility(string productIdentifier, int visibility)
        {
            Visibility = visibility;
            ProductId = productIdentifier;
        }

        public int Visibility { get; private set; }

        public string ProductId { get; private set; }

        public bool IsVisible()
        {
            return Visibility == PRODUCT_VISIBLE_VISIBILITY;
        }

        public bool IsHidden()
        {
            return Visibility == PRODUCT_HIDDEN_VISIBILITY;
        }

        public bool IsDefault()
        {
            return Visibility == PRODUCT_DEFAULT_VISIBILITY;
        }
    }

}
