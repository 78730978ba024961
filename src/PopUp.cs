using UnityEngine;

/// <summary>
/// The pause and continue panels; their buttons call the methods below.
/// </summary>
public class PopUp : MonoBehaviour
{
	public static GameController gc;
	public static PopUp activePopUp;

	public enum ID { PAUSE_TUTORIAL, PAUSE_ENDLESS, CONTINUE };
	public enum State { OPEN, CLOSED };

	[HideInInspector]
	public State state;
	[HideInInspector]
	public ID id;

	public static PopUp CreatePopUp(ID id, Transform parent)
	{
		GameObject obj = new GameObject("popUp " + id, typeof(RectTransform));
		obj.transform.SetParent(parent, false);
		PopUp popUp = obj.AddComponent<PopUp>();
		popUp.id = id;
		popUp.state = State.OPEN;
		activePopUp = popUp;
		return popUp;
	}

	public void Close()
	{
		state = State.CLOSED;
		if (activePopUp == this) { activePopUp = null; }
		Destroy(gameObject);
	}

	public void Resume()
	{
		Close();
		gc.UnPauseGame();
	}

	public void Restart()
	{
		gc.Reset(true);
		Close();
	}

	public void Quit()
	{
		gc.QuitGame();
		Close();
	}

	/// <summary>
	/// Pays for a continue from the coin bank; each one bought makes the next dearer, up to
	/// CONTINUE_COST_MAX.
	/// </summary>
	public void BuyContinue()
	{
		if (GameController.BuyWithGold(GameController.continueCost)) {
			GameController.continueCost = Mathf.Min(GameController.continueCost + GameController.CONTINUE_COST,
				GameController.CONTINUE_COST_MAX);
			gc.Continue();
		}
	}

	public void GiveUp()
	{
		Close();
		gc.AcceptFail();
	}
}
