/// <summary>
/// Receives a game lobby's changes: its state, its matchmaking status and its chat.
/// </summary>
public interface IGameLobbyListener
{
    void OnGameLobbyStateChanged(LobbyManager.GameLobby gameLobby);
    void OnGameLobbyMatchmakingChanged(LobbyManager.GameLobby gameLobby);
    void OnGameLobbyChatMessage(string sender, string message, bool highlight);
}
