/*
 * Shrinks the object from its starting scale to targetScale over duration seconds, one step per
 * frame, using the eased factor t^(power³). It then sets the exact target scale and applies a
 * single fade step to the shader color of its own and its children's renderers.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ShrinkToNothing : MonoBehaviour
{
    public float duration = 1f;
    public float power = 1f;
    public Vector3 targetScale = new Vector3(0.001f, 0.001f, 0.001f);
    public float fadeSpeed = 0.1f;
    public string fadeShaderColor = "_Color";
    public string playAnimation = string.Empty;
    public float animationFadeLength = 1f;

    public virtual IEnumerator Start()
    {
        var startScale = transform.localScale;
        var remaining = duration;
        while (remaining > 0)
        {
            var t = 1 - (remaining / duration);
            // A power of 1 gives linear scaling. A power of 2 gives t⁸, so halfway through only
            // 0.5⁸ ≈ 0.004 of the shrink has happened.
            t = Mathf.Pow(t, Mathf.Pow(power, 3));
            transform.localScale = new Vector3(startScale.x + ((targetScale.x - startScale.x) * t),
                startScale.y + ((targetScale.y - startScale.y) * t),
                startScale.z + ((targetScale.z - startScale.z) * t));
            remaining -= Time.deltaTime;
            yield return null;
        }

        transform.localScale = targetScale;
        var renderers = GetComponentsInChildren<Renderer>();
        var ownRenderer = GetComponent<Renderer>();
        if (ownRenderer)
        {
            // Combine's result replaces the list only when it is not null.
            var combined = Util.Combine(renderers, new[] { ownRenderer });
            if (combined != null) renderers = combined;
        }

        if (!string.IsNullOrEmpty(fadeShaderColor))
        {
            // Only one step is applied: a frame of 0.016 with fadeSpeed 0.1 lowers alpha by 16%,
            // not to zero.
            var fadeStep = 1.0f / fadeSpeed * Time.deltaTime;
            foreach (var rend in renderers)
            {
                var c = rend.material.GetColor(fadeShaderColor);
                var transparent = new Color(c.r, c.g, c.b, 0);
                var faded = Color.Lerp(c, transparent, fadeStep);
                rend.material.SetColor(fadeShaderColor, faded);
            }
        }
    }

    public virtual void Main()
    {
    }
}
