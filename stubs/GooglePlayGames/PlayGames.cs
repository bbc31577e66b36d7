// Stand-in for Google Play Games services (namespaces GooglePlayGames, .BasicApi, .BasicApi.Multiplayer), headless:
// no player is signed in, so real-time rooms never connect and the listener hears so.
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly DummyClient client = new DummyClient();

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public IRealTimeMultiplayerClient RealTime { get { return client; } }
    }
}

namespace GooglePlayGames.BasicApi
{
    // The client used where the Play Games app is absent: not authenticated; a room cannot be set up.
    public class DummyClient : IRealTimeMultiplayerClient
    {
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            if (listener != null) listener.OnRoomConnected(false);
        }

        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            if (listener != null) listener.OnRoomConnected(false);
        }

        // Not in a room: nothing to leave.
        public void LeaveRoom() { }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public interface IRealTimeMultiplayerClient
    {
        void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void AcceptFromInbox(RealTimeMultiplayerListener listener);
        void LeaveRoom();
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomConnected(bool success);
    }
}
