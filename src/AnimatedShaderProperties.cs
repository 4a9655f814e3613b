using UnityEngine;

/// <summary>
/// Gives each Image its own copy of its material so that the grayscale value of one image does not
/// change others that share the material.
/// </summary>
public class AnimatedShaderProperties : MonoBehaviour
{
    public float GrayScale;
    public Material Material;

    private void Awake()
    {
        Material = new Material(GetComponent<UnityEngine.UI.Image>().material);
        GetComponent<UnityEngine.UI.Image>().material = Material;
    }

    // The copy belongs to this component alone, so it goes with it.
    private void OnDestroy()
    {
        Destroy(Material);
    }

    // Update is called once per frame
    void Update () {
        // Pushed every frame so that an Animator driving GrayScale is reflected right away.
        Material.SetFloat("_GrayScale_Fade_1", GrayScale);
    }
}
