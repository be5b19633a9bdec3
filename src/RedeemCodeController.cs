/*
 * Runs a code-redemption dialog: Enter checks the typed text with RedeemController, hides the
 * title panel, shows the used, wrong or correct panel and plays the matching sound. The two error
 * closers return to the title panel so another code can be tried. CloseCorrect and Close only hide
 * their panel.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class RedeemCodeController : MonoBehaviour
{
	public GameObject ReedemTitle;
	public GameObject ReedemWrong;
	public GameObject ReedemWrongUsed;
	public GameObject ReedemCorrect;
	public RedeemController RedeemController;
	public UIInput Input;
	public AudioClip Audio;
	public AudioClip missaocomprida;
	public AudioClip wrong;
	public void Enter()
	{
		// A result matching none of the three cases leaves the panels unchanged and plays no
		// sound.
		switch(RedeemController.VerifyRedeem(Input.value))
		   {
			case RedeemController.RedeemType.Used: // se o resgate da senha ja foi feito
				ReedemTitle.SetActive(false);
				ReedemWrongUsed.SetActive(true);
				AudioController.Instance.Play(wrong,AudioController.SoundType.SoundEffect2D,1f);
				break;
			case RedeemController.RedeemType.NotFound: // se o resgate da senha foi incorreto
				ReedemTitle.SetActive(false);
				ReedemWrong.SetActive(true);
				AudioController.Instance.Play(wrong,AudioController.SoundType.SoundEffect2D,1f);
				break;
			case RedeemController.RedeemType.Valid: // se o resgate da senha foi certo
				ReedemTitle.SetActive(false);
				ReedemCorrect.SetActive(true);
				// Adds 800 BigGems to the loaded player data and saves it at once.
				Player.LoadedData.BigGems += 800;
				Controller.Instance.SaveUserData(Player.LoadedData);
				AudioController.Instance.Play(missaocomprida, AudioController.SoundType.SoundEffect2D,1f);
				break;
		}

	}

	public void OpenReedem()
	{
		ReedemTitle.SetActive(true);

	}

	public void CloseWrong()
	{
		ReedemWrong.SetActive(false);
		ReedemTitle.SetActive(true);
	}

	public void CloseWrongUsed()
	{
		ReedemWrongUsed.SetActive(false);
		ReedemTitle.SetActive(true);
	}

	public void Close()
	{
		ReedemTitle.SetActive(false);

	}

	public void CloseCorrect()
	{
		ReedemCorrect.SetActive(false);
	}

}
