/*
 * Short attack and reaction animations built from iTween calls on a given GameObject; each method
 * starts a tween and returns at once, leaving timing to the caller's time argument.
 */
using UnityEngine;

public class iTweenHelper : MonoBehaviour {

    public void MeleeAttackAnim(GameObject attacker, GameObject target, float time){
        // Direction flips to -1 when the target is left of the attacker, so the tilt is +30
        // degrees on local z instead of -30.
        float direction = 1f;
        if (target.transform.position.x < attacker.transform.position.x)
            direction = -1f;

        iTween.RotateTo(attacker, iTween.Hash(
            "islocal", true,
            "z", direction * -30f,
            "time", time,
            "easetype", iTween.EaseType.easeInOutBounce
        ));
    }

    public void RemoveMeleeRotationAnim(GameObject obj, float time){
        iTween.RotateTo(obj, iTween.Hash(
            "islocal", true,
            "z", 0, 
            "time", time
        ));
    }

    public void BarrageAttackAnim(GameObject attacker, float time){
        iTween.ShakeRotation(attacker, iTween.Hash(
            "time", time,
            "z", 25
        ));
    }

    public void SqueezeAnim(GameObject obj, float time){
        iTween.ScaleTo(obj, iTween.Hash(
            "x", 1.1f,
            "y", 0.8f,
            "time", time,
            "easetype", iTween.EaseType.easeOutBounce
        ));
    }

    /// <summary>
    /// Tweens only y back to 1; x keeps whatever scale it currently has.
    /// </summary>
    public void DeSqueezeAnim(GameObject obj, float time){
        iTween.ScaleTo(obj, iTween.Hash(
            "y", 1,
            "time", time,
            "easetype", iTween.EaseType.easeOutBounce
        ));
    }
    
    public void ShoveAnim(GameObject obj, float time){
        iTween.ShakePosition(obj, iTween.Hash(
            "x", 0.2f,
            "y", 0.08f,
            "time", time
        ));
    }

    public void DeShoveAnim(GameObject obj, float time){
        iTween.RotateTo(obj, iTween.Hash(
            "islocal", true,
            "z", 0, 
            "time", time
        ));
    }

    /// <summary>
    /// iTween sends the onupdate callback by name to obj, so obj needs a component with a setAlpha
    /// method, such as this class or LaserBeam.
    /// </summary>
    public void FadeOutAnim(GameObject obj, float time){
        iTween.ValueTo(obj, iTween.Hash(
            "from", 1.0f,
            "to", 0.0f, 
            "time", time, 
            "easetype", "linear", 
            "onupdate", "setAlpha"
        ));
    }

    public void TurnUpsideDownAnim(GameObject obj, float time){
        //Hardcoding.
        float specialRotationValue = 24.0f;
        // Each update calls rotateAroundToValue with the current tween value, rising from 0 up to
        // 24.
        iTween.ValueTo(obj, iTween.Hash(
            "from", 0,
            "to", specialRotationValue,
            "onupdate", "rotateAroundToValue",
            "time", time,
            "easetype", iTween.EaseType.easeOutBounce
        ));
    }

    public void ChargeAttackAnim(GameObject attacker, GameObject target, float time){
        float direction = 1f;
        if (target.transform.position.x < attacker.transform.position.x)
            direction = -1f;

        iTween.RotateTo(attacker, iTween.Hash(
            "islocal", true,
            "z", direction * -25f,
            "time", time,
            "easetype", iTween.EaseType.easeInOutBounce
        ));
    }

//**********
//AUX
//**********
    void setAlpha(float newAlpha){
        // Sets alpha on every material of this object's Renderer, keeping each color's RGB.
        foreach (Material material in GetComponent<Renderer>().materials)
        {
            material.color =  new Color( material.color.r, material.color.g, material.color.b, newAlpha);
        }
    }

    void rotateAroundToValue(float value){
        // RotateAround adds to the current rotation, so each call turns value degrees more about
        // the renderer's centre, and the total turn sums every update.
        gameObject.transform.RotateAround(gameObject.GetComponent<Renderer>().bounds.center, Vector3.forward, value);
    }


}
