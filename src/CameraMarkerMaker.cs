/*
 * After joining a Photon room, creates a networked camera marker and copies this object's position
 * and rotation onto it every frame.
 */
using Photon;
using UnityEngine;

public partial class CameraMarkerMaker : PunBehaviour {
    private UnityEngine.Transform markerTransform;

    public override void OnJoinedRoom() {
        base.OnJoinedRoom();
        GameObject camMarkerInstance = PhotonNetwork.Instantiate("NetworkedCameraMarker", transform.position, transform.rotation, 0);
        markerTransform = camMarkerInstance.transform;
    }

    void Update() {
        // The marker is null until the room is joined, so nothing moves before then.
        if(markerTransform != null) {
            markerTransform.position = transform.position;
            markerTransform.rotation = transform.rotation;
        }
    }
}
