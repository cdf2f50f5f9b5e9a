/*
 * Gives subclasses a shared gameManager reference, found once through the GameManager singleton
 * when a scene object named GameManager exists, or injected with LoadGameManager; Initialise is an
 * empty hook for subclasses.
 */
using UnityEngine;

namespace Dorrilix.Core.Dependencies
{
    public abstract class GameManagerLoader : MonoBehaviour, ILoadGameManager
    {
        protected IGameManager gameManager;

        public void ReferenceGameManager()
        {
            // An injected or already found manager is kept, so LoadGameManager called first wins.
            if (gameManager != null)
                return;

            if (GameObject.Find("GameManager"))
                gameManager = Singleton<Managers.GameManager>.Instance;
            else
            {
                gameManager = null;
                Debug.LogWarning("Couldn't reference Game Manager.");
            }
        }

        public void LoadGameManager(IGameManager controller)
        {
            gameManager = controller;
        }

        public virtual void Initialise()
        {

        }
    }
}
