// Stand-in for the namespace of Unity's UI package, which two of the game's scripts import but
// take nothing from; a namespace exists for another assembly only through a type in it.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }
}
