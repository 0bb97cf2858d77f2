/*
 * Fills a score popup's labels and position from the assigned move, lets callers skip its
 * animation, and passes itself to Finished when told the animation is done.
 */
using UnityEngine;
using Cribbage;

public class ScoreNotification : MonoBehaviour {
	public UnityEngine.UI.Text descriptionLabel;
	public UnityEngine.UI.Text scoreIncrementLabel;
	public UnityEngine.UI.Text pointsLabel;
	public RectTransform container;

	[HideInInspector]
	public Vector3 position;
	[HideInInspector]
	public ScoredMove move;

	private Animator animator;

	public System.Action<ScoreNotification> Finished;

	void Awake() {
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Also called from Start, because a freshly instantiated popup runs OnEnable before the caller
	/// can assign move.
	/// </summary>
	void OnEnable() {
		LoadMove();
	}

	void Start() {
		LoadMove();
	}

	void LoadMove() {
		// With no move, position and labels stay as they were.
		if (move != null) {
			container.localPosition = position;

			if (move.Type == MoveType.Go) {
				descriptionLabel.text = "GO!";
				scoreIncrementLabel.text = string.Empty;
				pointsLabel.text = string.Empty;
			}
			else {
				descriptionLabel.text = move.Reason;
				// A move worth 2 points shows "+2"; pointsLabel keeps its previous text here.
				scoreIncrementLabel.text = "+" + move.Points.ToString();
			}
		}
	}

	public void SkipAhead() {
		animator.SetTrigger("Skip");
	}

	public void NotificationFinished() {
		if (Finished != null) {
			Finished(this);
		}
	}
}
