/*
 * Init names the child part, and Start finds that part by partial name, optionally excluding a
 * second name. Start takes the first material of the part's skinned or mesh renderer, saves its
 * color as the default, and sets alpha to 0. Update runs two effects. A timed flash holds
 * showColor until its duration passes and then restores the default. A fade-in raises alpha over
 * fadeInTime. SetSpecilShow sets a color directly, and the flag it sets keeps the flash from
 * running after that.
 */
using UnityEngine;

public class TextureColorChange : MonoBehaviour
{
    string texturePartName;
    string texturePartNameExclude;

    Material material;

    float duration;
    float startTime;
    Color showColor;

    bool isStartShow;
    bool isFadeIn;

    bool didShow;

    bool isSpecialShow;

    float fadeInTime;
    float fadeInStartTime;

    Color defaultColor;

    void Start()
    {
        GameObject target = null;

        // Init must run before Start, or no part name is set and no material is found.
        if (texturePartName != null)
        {
            if (texturePartNameExclude != null)
            {
                target = GenericHelper.FindChildByPartName(gameObject, texturePartName, texturePartNameExclude, true);
            }
            else
            {
                target = GenericHelper.FindChildByPartName(gameObject, texturePartName, true);
            }
        }

        Renderer render = null;

        if (null != target)
        {
            if (target.GetComponent<SkinnedMeshRenderer>() != null)
            {
                render = target.GetComponent<SkinnedMeshRenderer>();
            }
            else
            {
                render = target.GetComponent<MeshRenderer>();
            }
        }


        if (null != render && render.materials.Length > 0)
        {
            // Only the first material is tinted.
            material = render.materials[0];
        }

        if (null != material)
        {
            defaultColor = material.color;
            Color color = material.color;
            // Starts fully transparent until a fade-in or a color change makes it visible.
            Color newColor = new Color(color.r, color.g, color.b, 0.0f);
            material.color = newColor;
        }

    }

    void Update()
    {
        if (isStartShow && !isSpecialShow)
        {
            if (didShow)
            {
                return;
            }
            if (null != material)
            {
                material.color = showColor;
            }

            // Restoring the default also brings back the alpha captured before it was zeroed.
            if (Time.time > startTime + duration)
            {
                if (material != null)
                {
                    material.color = defaultColor;
                }

                isStartShow = false;
                didShow = false;
            }
        }

        if (isFadeIn)
        {
            if (material != null)
            {
                float alpha = material.color.a;

                // With fadeInTime 2, alpha rises by 0.5 per second and goes from 0 to about 1 in 2
                // s.
                alpha += Time.deltaTime * (1.0f / fadeInTime);

                material.color = new Color(material.color.r, material.color.g, material.color.b, alpha);
            }
            if (Time.time > fadeInStartTime + fadeInTime)
            {
                isFadeIn = false;
            }
        }
    }


    public void SetStartShow(float durationTime, bool isStart)
    {
        fadeInTime = durationTime;
        fadeInStartTime = Time.time;
        isFadeIn = isStart;
    }

    public void SetStartShow(float durationTime, Color sColor, bool isStart)
    {
        duration = durationTime;
        startTime = Time.time;
        showColor = sColor;
        isStartShow = isStart;
        didShow = false;
    }

    /// <summary>
    /// Has effect only once a material was found, and then the timed flash stops overriding the
    /// color.
    /// </summary>
    public void SetSpecilShow(Color sColor)
    {
        if (null != material)
        {
            material.color = sColor;
            isSpecialShow = true;
        }
    }

    public void Init(string partName, string partNameExclude = null)
    {
        texturePartName = partName;
        texturePartNameExclude = partNameExclude;
    }
}
