/*
 * Routes a trigger to one of four outlets according to which explanation UI the scene's UI manager
 * currently requests, then clears that request.
 */
using Klak.Wiring;
using UnityEngine;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Explanation UI Toggle")]
    public class ExplanationUIToggle : NodeBase
    {
        [SerializeField, Outlet] private VoidEvent _intro = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _obstacle = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _tutorial = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _none = new VoidEvent();

        [Inlet]
        public void Bang()
        {
            // Any value other than Intro, Obstacle or Tutorial, including None, goes to the none
            // outlet.
            switch (SceneSingleton<GameScene>.Instance.UIManager.ExplanationUI)
            {
                case ExplanationUI.Intro:
                    _intro.Invoke();
                    break;

                case ExplanationUI.Obstacle:
                    _obstacle.Invoke();
                    break;

                case ExplanationUI.Tutorial:
                    _tutorial.Invoke();
                    break;

                default:
                    _none.Invoke();
                    break;
            }


            // Resetting to None makes the request one-shot: a second Bang before anything sets it
            // again fires the none outlet.
            SceneSingleton<GameScene>.Instance.UIManager.ExplanationUI = ExplanationUI.None;
        }
    }
}
