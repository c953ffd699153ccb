/*
 * Wraps a tk2dTextMesh with text and color setters that commit the mesh, plus an alpha fade. Fade
 * records a start alpha, a target and a rate; Update then advances t from 0 to 1 and optionally
 * destroys the object at the end. Init runs from both Start and OnSpawned but only does its work
 * once, and it is retried on the next call if no mesh is found.
 */
using UnityEngine;

public class Text : MonoBehaviour
{
    protected tk2dTextMesh mesh;
    protected bool initialized = false;
    float startAlpha;
    float targetAlpha;

    /// <summary>
    /// A value of 1 means idle, so Update does nothing until Fade resets it to 0.
    /// </summary>
    float t = 1.0f;
    float timeScale;
    bool destroyWhenReady;
    
    void Start()
    {
        Init();
    }

    void OnSpawned()
    {
        Init();
    }

    public virtual void Init()
    {
        if (!initialized)
        {
            mesh = GetComponent<tk2dTextMesh>();
            if (mesh == null)
            {
                return;
            }
            // Both alphas start at the current alpha, so isVisible reflects the mesh's initial
            // alpha.
            startAlpha = targetAlpha = mesh.color.a;
            initialized = true;
        }
    }

    
    public string text
    {
        get { return mesh.text; }
        set
        {
            mesh.text = value;
            mesh.Commit();
        }
    }

    public Color color
    {
        get { return mesh.color; }
        set
        {
            mesh.color = value;
            mesh.Commit();
        }
    }

    public bool isVisible
    {
        // Reports the fade target, not the current alpha, so it turns false as soon as a fade-out
        // starts.
        get { return targetAlpha > 0.0f; }
    }

    public virtual void FadeIn(float duration = 1.0f)
    {
        Fade(1.0f, duration);
    }

    public virtual void FadeOut(float duration = 1.0f)
    {
        Fade(0.0f, duration);
    }

    public virtual void FadeOutAndDestroy(float duration = 1.0f)
    {
        Fade(0.0f, duration);
        destroyWhenReady = true;
    }

    public virtual void Fade(float alpha, float duration = 1.0f)
    {
        t = 0.0f;
        // Starting from the current alpha lets a fade that interrupts another one continue without
        // a jump.
        startAlpha = mesh.color.a;
        targetAlpha = alpha;
        // Rate in t per second; a duration of 0.5 gives 2, so the fade ends after 0.5 s.
        timeScale = 1.0f / duration;
    }

    public virtual void Update()
    {
        if (t < 1.0f)
        {
            t += Time.deltaTime * timeScale;
            Color c = mesh.color;
            if (t < 1.0f)
            {
                c.a = Mathf.Lerp(startAlpha, targetAlpha, t);
            }
            else
            {
                t = 1.0f;
                c.a = targetAlpha;
                if (destroyWhenReady)
                {
                    // The return skips the final color write, because the object is being
                    // destroyed.
                    Destroy(this.gameObject);
                    return;
                }
            }
            color = c;
        }
    }

    /// <summary>
    /// Halves the time left for the running fade by doubling its rate.
    /// </summary>
    public void DoubleTime()
    {
        timeScale *= 2.0f;
    }
}
