/*
 * When a room is joined, only the master client spawns six networked "Physics Box" objects: two
 * columns of three at x = -4.5 and x = 4.5, at heights 5.5, 4.5 and 3.5.
 */
using UnityEngine;

public class Demo2DJumpAndRun : MonoBehaviour
{
    // Spawn objects after Room created
    private void OnJoinedRoom()
    {
        // Other clients return here, so the boxes are created once per room rather than once for
        // each player who joins.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Scene objects belong to the room rather than to the player who created them. Each call
        // uses group 0 and passes no instantiation data.
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 5.5f),Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 4.5f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 3.5f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 5.5f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 4.5f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 3.5f), Quaternion.identity, 0, null);
    }
}
