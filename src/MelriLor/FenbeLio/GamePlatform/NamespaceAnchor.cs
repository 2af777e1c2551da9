// The using directive in OddballSocialManager.cs names this namespace, which declares nothing.
namespace MelriLor.FenbeLio.GamePlatform
{
}
