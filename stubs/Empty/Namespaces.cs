// Stand-in for outside libraries that src/ imports with `using` but never calls (no types needed).

// DOTween (tweening library): imported by UI and enemy scripts, no tween is made.
namespace DG.Tweening { }

// Master Audio (sound manager): imported by InGameUIInterfaceManager only.
namespace DarkTonic.MasterAudio { }

// Pool Manager (object pooling): imported by FocusModeManager only.
namespace PathologicalGames { }
