using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Dorrilix.Core.Managers;

public class AscendingTextEffect : MonoBehaviour 
{
    public Text Text;
    // Moving Damage Noti
    [SerializeField] private Rigidbody2D rb;

    public void DoAnimation(Vector3 origin, string text, Color color)
    {
        this.Text.text = text;
        this.Text.color = color;
        this.Text.CrossFadeAlpha(1f, 0f, true);

        transform.position = origin;

        this.gameObject.SetActive(true);

        rb.velocity = Vector3.up;

        // The text holds for 0.3 s, fades over 0.8 s, and then returns to the pool.
        StartCoroutine(FadeToStop(0.3f, 0.8f));
    }

    private IEnumerator FadeToStop(float messageTime, float fadeTime)
    {
        yield return new WaitForSeconds(messageTime);

        // CrossFadeAlpha changes the canvas renderer's alpha, not Text.color, so DoAnimation
        // restores it before a reused object is shown again.
        GetComponent<AscendingTextEffect>().Text.CrossFadeAlpha(0f, fadeTime, true); 

        yield return new WaitForSeconds(fadeTime);

        Stop();
    }

    private void Stop()
    {
        PoolManager.ReleaseObject(gameObject);
    }
}
