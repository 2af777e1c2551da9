/*
 * Base for server services. Start stores the request manager, and GetServiceURL prefixes paths
 * with the service name and version.
 */
namespace MelriLor.FenbeLio
{
    public abstract class OnlineService
    {
        protected IRequestManager m_requestManager;

        protected OnlineService()
        {

        }

        protected virtual string ServiceURLName
        {
            get { return null; }
        }

        protected virtual string ServiceVersionString
        {
            get { return null; }
        }

        /// <summary>
        /// Overrides should call this so that m_requestManager is set.
        /// </summary>
        public virtual void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            m_requestManager = requestManager;
        }

        /// <summary>
        /// For example, name "user", version "v2" and subPart "login" give "/user/v2/login";
        /// without a version the result is "/user/login"; with no name, subPart is returned
        /// unchanged.
        /// </summary>
        protected string GetServiceURL(string subPart)
        {
            if (ServiceURLName != null)
            {
                return ServiceVersionString != null ?
                    string.Format("/{0}/{1}/{2}", ServiceURLName, ServiceVersionString, subPart) :
                    string.Format("/{0}/{1}", ServiceURLName, subPart);
            }

            return subPart;
        }
    }
}
