// Stands in for UnityEngine.Networking. The scripts import the namespace but use nothing in it
// (their HTTP requests go through WWW), so it is declared empty.
namespace UnityEngine.Networking
{
}
