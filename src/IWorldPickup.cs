using UnityEngine;

/// <summary>
/// Something lying in the world that a player can take or mount: a pickup or a dinosaur.
/// </summary>
public interface IWorldPickup
{
    Vector3 GetPosition();
    bool IsHidden();
    WorldPickup GetWorldPickup();
    WorldDinosaur GetWorldDinosaur();
    void RegisterWithPlayer(NetworkedPlayer player);
    void DeregisterWithPlayer(NetworkedPlayer player);
}
