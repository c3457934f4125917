// Stands in for packages the scripts import with `using` but never use (GameSparks, DOTween, I2
// Localization, SimpleJSON, Anti-Cheat Toolkit, the Mod/Multiplay packages, the Unity editor API, the
// post-processing stack, Unity's audio mixer namespace): each namespace is declared empty so the imports
// compile. Nothing here does anything.
namespace GameSparks.Core { }
namespace DG.Tweening { }
namespace I2.Loc { }
namespace SimpleJSON { }
namespace CodeStage.AntiCheat.ObscuredTypes { }
namespace Multiplay.Mod { }
namespace Mod { }
namespace UnityEditor { }
namespace UnityEngine.Rendering.PostProcessing { }
namespace UnityEngine.Audio { }
