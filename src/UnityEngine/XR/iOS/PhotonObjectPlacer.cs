/*
 * Places a networked marker on an AR plane under the screen centre. Place hit-tests the centre
 * against detected planes and moves m_HitTransform to the first hit. It then instantiates the
 * marker through Photon at that pose, so other clients get it too. Successful placements are at
 * least 0.2 seconds apart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.iOS;

namespace UnityEngine.XR.iOS
{
	public partial class PhotonObjectPlacer : MonoBehaviour {
		public Transform m_HitTransform;
		private float nextPlacementTime;

		private bool HitTestWithResultType (ARPoint point, ARHitTestResultType resultTypes)
		{
			List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface().HitTest (point, resultTypes);

			// Only the first result is used; the loop returns on it.
			if (hitResults.Count > 0) {
				foreach (var hitResult in hitResults) {
					Util.Log ("Got hit!");
					m_HitTransform.position = UnityARMatrixOps.GetPosition (hitResult.worldTransform);
					m_HitTransform.rotation = UnityARMatrixOps.GetRotation (hitResult.worldTransform);
					Util.Log (string.Format (	"x:{0:0.######} y:{1:0.######} z:{2:0.######}",
                        m_HitTransform.position.x,
                        m_HitTransform.position.y,
                        m_HitTransform.position.z));
					return true;
				}
			}
			return false;
		}

        public void Place()
        {
            // The wait starts only after a successful placement, so misses can be retried every
            // frame.
            if (m_HitTransform != null && Time.time >= nextPlacementTime)
            {
                // Converting the screen centre to viewport coordinates gives about (0.5, 0.5), the
                // form the AR hit test takes.
                var screenPosition = Camera.main.ScreenToViewportPoint(new Vector2(Screen.width / 2, Screen.height / 2));
                ARPoint point = new ARPoint
                {
                    x = screenPosition.x,
                    y = screenPosition.y
                };

                // prioritize reults types
                ARHitTestResultType[] resultTypes = {
					ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent
				}; 

                foreach (ARHitTestResultType resultType in resultTypes)
                {
                    if (HitTestWithResultType(point, resultType))
                    {
                        // The marker is spawned at the hit pose just stored in m_HitTransform.
                        PhotonNetwork.Instantiate("NetworkedARMarker", m_HitTransform.position, m_HitTransform.rotation, 0);
                        nextPlacementTime = Time.time + 0.2f;
                        return;
                    }
                }
            }
        }
    }
}
