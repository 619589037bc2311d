// Stand-in for the Facebook SDK: Init succeeds at once.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            // Unlike the Facebook SDK, onInitComplete runs before Init returns, and onHideUnity is
            // never called.
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            DeviceLog.Write("facebook: app activated");
        }
    }
}
