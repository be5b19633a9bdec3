/*
 * Runs the magnet, rocket and shield power-ups from their buttons. A click is accepted only while
 * the game state is run. It stores the cooldown for the special's level, disables the button,
 * plays the activation and working sounds, and tells the game manager to use the special. After
 * the effect duration, the release coroutine starts two cooldown coroutines in parallel. One
 * drains the mask sprite, then calls StartBright and plays a sound; the other re-enables the
 * button and fades it back to white.
 */
using System.Collections;
using UnityEngine;

public class SpecialManager : MonoBehaviour
{
    public UIButton magneticTween;
    public UIButton rocketTween;
    public UIButton shieldTween;

    public UI2DSprite magneticMask;
    public UI2DSprite rocketMask;
    public UI2DSprite shieldMask;

    public Brightness magneticBright;
    public Brightness rocketBright;
    public Brightness shieldBright;

    public AudioClip mag_active;
    public AudioClip roc_active;
    public AudioClip shd_active;

    public AudioClip mag_working;
    public AudioClip roc_working;
    public AudioClip shd_working;

    public AudioClip cooldownCompleted;

    /// <summary>
    /// Written on click and read when the effect ends, so a later click replaces the value that
    /// gets used.
    /// </summary>
    private float m_magCoolDown;
    private float m_rocCoolDown;
    private float m_shdCoolDown;

    public void OnMagneticClick()
    {
        if (GameManager.Instance.State != GameManager.GameState.run)
            return;

        m_magCoolDown = Controller.Instance.CalculateCoolDown(Controller.Specials[SpecialsType.Magnetic].CurrentLevel);

        magneticTween.enabled = false;

        // CalculateTime gives the effect duration for the level; the release coroutine waits that
        // long before the cooldown visuals start.
        StartCoroutine(ReleaseMagnetEffect(Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Magnetic].CurrentLevel)));

        GameManager.Instance.UseMagnetic();
        AudioController.Instance.Play(mag_active, AudioController.SoundType.SoundEffect2D, 1f, false, true, 0);
        // The working sound gets the effect duration as its last argument, the same time the
        // release coroutine waits.
        AudioController.Instance.Play(mag_working, AudioController.SoundType.SoundEffect2D, .5f, true, true, Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Magnetic].CurrentLevel));
    }

    public void OnRocketClick()
    {
        if (GameManager.Instance.State != GameManager.GameState.run)
            return;

        m_rocCoolDown = Controller.Instance.CalculateCoolDown(Controller.Specials[SpecialsType.Rocket].CurrentLevel);

        rocketTween.enabled = false;

        StartCoroutine(ReleaseRocketEffect(Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Rocket].CurrentLevel)));
        AudioController.Instance.Play(roc_active, AudioController.SoundType.SoundEffect2D, 1f, false, true, 0);
        AudioController.Instance.Play(roc_working, AudioController.SoundType.SoundEffect2D, .5f, true, true, Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Rocket].CurrentLevel));
        GameManager.Instance.UseRocket();
    }

    public void OnShieldClick()
    {
        if (GameManager.Instance.State != GameManager.GameState.run)
            return;

        m_shdCoolDown = Controller.Instance.CalculateCoolDown(Controller.Specials[SpecialsType.Shield].CurrentLevel);

        StartCoroutine(ReleaseShieldEffect(Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Shield].CurrentLevel)));

        shieldTween.enabled = false;
        AudioController.Instance.Play(shd_active, AudioController.SoundType.SoundEffect2D, 1f, false, true, 0);
        AudioController.Instance.Play(shd_working, AudioController.SoundType.SoundEffect2D, 1f, true, true, Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Shield].CurrentLevel));

        GameManager.Instance.UseShield();
    }

    IEnumerator ReleaseMagnetEffect(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(ChangeMask(magneticMask, m_magCoolDown, magneticBright));
        StartCoroutine(HandleButton(magneticTween, m_magCoolDown));
    }

    IEnumerator ReleaseShieldEffect(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(ChangeMask(shieldMask, m_shdCoolDown,shieldBright));
        StartCoroutine(HandleButton(shieldTween, m_shdCoolDown));
    }

    IEnumerator ReleaseRocketEffect(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(ChangeMask(rocketMask, m_rocCoolDown,rocketBright));
        StartCoroutine(HandleButton(rocketTween, m_rocCoolDown));
    }

    /// <summary>
    /// Re-enables the button after coolDown seconds and fades its sprite back to white.
    /// </summary>
    private IEnumerator HandleButton(UIButton button, float coolDown)
    {
        // Disabled here as well as on click, and it stays disabled for the whole cooldown.
        button.enabled = false;
        yield return new WaitForSeconds(coolDown);
        button.enabled = true;
        StartCoroutine(ChangeColor(button.GetComponent<UI2DSprite>(), Color.white));
    }

    public IEnumerator ChangeMask(UI2DSprite sprite, float time,Brightness bright)
    {
        sprite.gameObject.SetActive(true);

        // Drains at 1/time per second: a 4 s cooldown lowers the fill by 0.25 each second, so a
        // full mask empties in about 4 s. The fill must start above 0 for the loop to run.
        while (sprite.fillAmount > 0.0f)
        {
            yield return new WaitForEndOfFrame();
            sprite.fillAmount -= (1f / time * Time.deltaTime);
        }

        // Reset to full and hidden so the next cooldown starts from a full mask.
        sprite.fillAmount = 1f;
        sprite.gameObject.SetActive(false);

        bright.StartBright(1f);

        AudioController.Instance.Play(cooldownCompleted, AudioController.SoundType.SoundEffect2D, 1f, false, true, 0);
    }

    public IEnumerator ChangeColor(UI2DSprite sprite, Color destination)
    {
        float time = 0f;
        // Lerping by deltaTime × COLOR_CHANGE_SPEED moves a fraction of the remaining distance
        // each frame and may never reach the exact colour, so the loop stops after 2 s and the
        // last line snaps to the destination.
        while (sprite.color != destination)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            if (time > 2f)
                break;
            sprite.color = Color.Lerp(sprite.color, destination, Time.deltaTime * Controller.COLOR_CHANGE_SPEED);
        }
        sprite.color = destination;
    }
}
