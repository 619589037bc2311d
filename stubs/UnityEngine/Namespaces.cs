// Stand-ins for Unity namespaces that the game names in a using directive but whose members it
// does not call: each needs one type to exist.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
    }
}
