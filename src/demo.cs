/*
 * Holds public handlers: one opens a fixed web address, one flips the static flag that
 * AnimatedBall reads, and the rest toggle a shader property on each direct child of the ball.
 */
using UnityEngine;

public class demo : MonoBehaviour
{

    private string address = "https://publisher.example/assets";

    public static bool ballsRotation = true;

    public GameObject _ball;
    public GameObject _lights;

    /// <summary>
    /// Each flag holds the current setting; the first toggleOutline call flips true to false and
    /// sets the width to 0.
    /// </summary>
    private bool _outline = true;
    private bool _shade = true;
    private bool _shadow = true;
    private bool _diffuse = false;

    public void openURL()
    {
        Application.OpenURL(address);
    }

    public void toggleRotation()
    {
        ballsRotation = !ballsRotation;
    }

    public void toggleOutline()
    {
        _outline = !_outline;

        // Looping over the transform visits direct children only. Each child must have a
        // MeshRenderer, and .material gives that renderer its own material instance.
        foreach (Transform part in _ball.transform)
        {
            part.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", _outline ? 0.5f : 0f);

        }
    }

    public void toggleShade()
    {
        _shade = !_shade;

        foreach (Transform part in _ball.transform)
        {
            part.GetComponent<MeshRenderer>().material.SetFloat("_ShadePower", _shade ? 1 : 0);

        }
    }

    public void toggleShadow()
    {
        _shadow = !_shadow;

        foreach (Transform part in _ball.transform)
        {
            part.GetComponent<MeshRenderer>().material.SetFloat("_ShadowPower", _shadow ? 0.2f : 0);

        }
    }

    public void toggleDiffuse()
    {
        _diffuse = !_diffuse;

        foreach (Transform part in _ball.transform)
        {
            part.GetComponent<MeshRenderer>().material.SetFloat("_DiffusePower", _diffuse ? 1 : 0);

        }
    }

}
