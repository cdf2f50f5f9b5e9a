/*
 * Base behaviour for components that need the game manager. The reference is resolved once, from a
 * parent GameManager or a scene object named GameManager, or injected through LoadGameManager.
 * InitialiseStart is an empty hook.
 */
using UnityEngine;

namespace Dorrilix.Core.Managers
{
    public class GameManagerComponent : MonoBehaviour, IGameManagerComponent, ILoadGameManager
    {
        protected IGameManager gameManager;

        public void ReferenceGameManager()
        {
            if (gameManager != null)
                return;

            GameObject gameManagerObj = GetComponentInParent(typeof(GameManager))?.gameObject;

            if (gameManagerObj == null)
                gameManagerObj = GameObject.Find("GameManager");

            // The found object must also carry the Singleton tag, and the reference still comes
            // from the singleton instance rather than from that object.
            if (gameManagerObj && gameManagerObj.tag == "Singleton")
                gameManager = Singleton<GameManager>.Instance;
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

        public virtual void InitialiseStart()
        {

        }
    }
}
