using UnityEngine;
using Dorrilix.Core.Managers;

//Restricts the camera boundaries to the initial level map. Good calibration for orthogonal mode
public class OrthoAdjust : MonoBehaviour {
    private Camera adjustedOrthoCam;
    private float levelWidth;
    private float levelHeight;

    void Start(){
        adjustedOrthoCam = GetComponent<Camera>();
        levelHeight = Singleton<GameManager>.Instance.Level.Height;
        levelWidth = Singleton<GameManager>.Instance.Level.Width;
    }

    //Pesky wee hack that fixes camera haywire in orthogonal mode.
    void Update(){
        //Centres the camera on the level and fits its height to the level height
        adjustedOrthoCam.orthographicSize = levelHeight/2;
        // This runs every frame and overrides any other camera movement. A level 10 high gives
        // orthographicSize 5, centred at (width/2, 5, -1).
        adjustedOrthoCam.transform.position = new Vector3(levelWidth/2, levelHeight/2, -1);
    }
}
