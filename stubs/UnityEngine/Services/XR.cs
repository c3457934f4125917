// Stands in for UnityEngine.Experimental.XR. The scripts import the namespace but use nothing in it,
// so it is declared empty. (UnityEngine.XR itself is declared by the ARKit plugin's UnityEngine.XR.iOS.)
namespace UnityEngine.Experimental.XR
{
}
