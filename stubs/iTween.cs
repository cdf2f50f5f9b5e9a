// Stand-in for iTween: each call adds an iTween component that runs linearly over its "time"
// and ends on its target; a shake ends where it began. ValueTo sends each value to its
// "onupdate" method.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInOutSine,
        easeOutBounce,
        easeInOutBounce,
        linear
    }

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Run(target, args, "move"); }
    public static void RotateTo(GameObject target, Hashtable args) { Run(target, args, "rotate"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Run(target, args, "scale"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Run(target, args, "shakePosition"); }
    public static void ShakeRotation(GameObject target, Hashtable args) { Run(target, args, "shakeRotation"); }
    public static void ValueTo(GameObject target, Hashtable args) { Run(target, args, "value"); }

    static void Run(GameObject target, Hashtable args, string kind)
    {
        var tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.Tween(args, kind));
    }

    static float Get(Hashtable args, string key, float otherwise)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    IEnumerator Tween(Hashtable args, string kind)
    {
        float duration = Get(args, "time", 1f);
        bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
        Vector3 startPosition = local ? transform.localPosition : transform.position;
        Vector3 startAngles = transform.localEulerAngles;
        Vector3 startScale = transform.localScale;
        float from = Get(args, "from", 0f), to = Get(args, "to", 0f);
        Vector3 shake = Vector3.zero;

        float elapsed = 0;
        while (true)
        {
            elapsed += Time.deltaTime;
            // Progress is linear in time and easetype is never read; iTween shapes the progress by
            // the chosen ease.
            float k = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
            switch (kind)
            {
                case "move":
                    var position = new Vector3(Mathf.Lerp(startPosition.x, Get(args, "x", startPosition.x), k),
                        Mathf.Lerp(startPosition.y, Get(args, "y", startPosition.y), k), Mathf.Lerp(startPosition.z, Get(args, "z", startPosition.z), k));
                    if (local) transform.localPosition = position; else transform.position = position;
                    break;
                case "rotate":
                    // Only the z angle is tweened; iTween also turns x and y when they are given.
                    transform.localEulerAngles = new Vector3(startAngles.x, startAngles.y, Mathf.Lerp(startAngles.z, Get(args, "z", startAngles.z), k));
                    break;
                case "scale":
                    // Scales x and y only and keeps z; iTween scales z too when it is given.
                    transform.localScale = new Vector3(Mathf.Lerp(startScale.x, Get(args, "x", startScale.x), k),
                        Mathf.Lerp(startScale.y, Get(args, "y", startScale.y), k), startScale.z);
                    break;
                case "shakePosition":
                    transform.position -= shake;
                    shake = k < 1 ? new Vector3(UnityEngine.Random.Range(-1f, 1f) * Get(args, "x", 0), UnityEngine.Random.Range(-1f, 1f) * Get(args, "y", 0), 0) * (1 - k) : Vector3.zero;
                    transform.position += shake;
                    break;
                case "shakeRotation":
                    float angle = k < 1 ? UnityEngine.Random.Range(-1f, 1f) * Get(args, "z", 0) * (1 - k) : 0;
                    transform.localEulerAngles = new Vector3(startAngles.x, startAngles.y, startAngles.z + angle);
                    break;
                case "value":
                    gameObject.SendMessage((string)args["onupdate"], Mathf.Lerp(from, to, k));
                    break;
            }
            if (k >= 1) break;
            yield return null;
        }
        Destroy(this);
    }
}
