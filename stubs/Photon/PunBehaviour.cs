// Stands in for PUN classic's namespace Photon: MonoBehaviour (a UnityEngine.MonoBehaviour that
// finds its PhotonView) and PunBehaviour (the callbacks as overridable no-ops).
// What it does here: photonView is the PhotonView on the same GameObject (null if it has none);
// PunBehaviour's callbacks are called by name by PhotonMessenger like every other MonoBehaviour's.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = PhotonView.Get(this);
                }
                return pvCache;
            }
        }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
        }
    }
}
