/*
 * Marks a scene object as interactable by tag and layer, and holds inspector data for its kind:
 * text to read, pickable items, or a scene to warp to.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicObject : MonoBehaviour {

    public List<string> pickableItems;
    public ObjectTypes objectType = ObjectTypes.noType;
    public string TextToRead = "";
    public string WarpToScene = "";
    public enum ObjectTypes {
        readable,
        pickable,
        warp,
        noType
    };

    void Awake() {
        gameObject.tag = "Object";
        this.gameObject.layer = LayerMask.NameToLayer("Objects");
    }
    void Start() {
        
    }

    void Update() {
        
    }
}
