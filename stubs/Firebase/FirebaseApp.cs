// Stand-in for Firebase App and Messaging: the dependencies are available, and the messaging
// service hands each subscriber a token made on this machine.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class AppOptions
    {
        public Uri DatabaseUrl { get; set; }
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public AppOptions Options { get; } = new AppOptions();

        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    public static class FirebaseMessaging
    {
        private static readonly string token = Guid.NewGuid().ToString("N");

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                DeviceLog.Write("messaging: token " + token);
                value(null, new TokenReceivedEventArgs { Token = token });
            }
            // Removing a handler is ignored here, unlike Firebase Messaging, where it stops
            // further token callbacks.
            remove
            {
            }
        }
    }
}
