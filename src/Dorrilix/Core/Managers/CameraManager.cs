/*
 * Singleton camera controller that decides whether the player may pan the camera and passes
 * movement requests on to the required CameraMovement component. On start it takes Camera.main and
 * looks up the GameManager. Only if the manager is found does it configure movement from the level
 * size. SmoothMoveTowards and MoveTowards do nothing while CameraMovementEnabled is false, so
 * ConfigureCameraMovement has to run first for them to move anything.
 */
using UnityEngine;

namespace Dorrilix.Core.Managers
{
    [RequireComponent(typeof(CameraMovement))]
    public class CameraManager : Singleton<CameraManager>, ILoadGameManager
    {
        public Camera MainCamera;
        public bool CameraMovementEnabled;

        private CameraMovement _cameraMovement;
        private IGameManager gameManager;

        [HideInInspector]
        public CameraMovement CameraMovement
        {
            get
            {
                // The component is fetched lazily on first read, so the property works before any
                // assignment.
                if (_cameraMovement == null) _cameraMovement = GetComponent<CameraMovement>();
                return _cameraMovement;
            }

            set
            {
                _cameraMovement = value;
            }
        }

        public void ReferenceGameManager()
        {
            if (gameManager != null)
                return;

            if (GameObject.Find("GameManager"))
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

        override protected void InitializeOnStart()
        {
            ReferenceGameManager();
            MainCamera = Camera.main;
            if(gameManager != null)
                ConfigureCameraMovement();
        }

        /// <summary>
        /// A passed levelData overrides the manager's current level; with neither available,
        /// reading gameManager.Level throws.
        /// </summary>
        public void ConfigureCameraMovement(LevelData levelData = null)
        {
            ILevel level = levelData ?? gameManager.Level;

            // One oversized dimension is enough: a 10 by 5 level enables movement, a 16 by 9 level
            // does not.
            if (level.Height > 9 || level.Width > 16)
            {
                CameraMovementEnabled = true;
                // The manager's flag and the component's flag are kept in step; the manager's flag
                // gates the forwarding methods below.
                CameraMovement.CameraMovementEnabled = true;
                return;
            }
            
            CameraMovementEnabled = false;
            CameraMovement.CameraMovementEnabled = false;
        }

        public void SmoothMoveTowards(Vector3 targetPosition)
        {
            if (CameraMovementEnabled)
                CameraMovement.SmoothMoveTowards(targetPosition);
        }

        public void MoveTowards(float axisValue, string axis)
        {
            if (CameraMovementEnabled)
                CameraMovement.MoveTowards(axisValue, axis);
        }

        public void ShakeCamera()
        {
            iTween.ShakePosition(MainCamera.gameObject, iTween.Hash("x", 0.2f, "y", 0.1f, "time", 0.9f));
        }
    }
}
