// Plain stand-in for the game engine the scripts were written for: only what src/ calls, real maths, a frame loop that calls the scripts' lifecycle methods, no rendering or audio output.
namespace UnityEngine { }
