/*
 * Shows one player's score, rewriting the text only when GameManager.scoreCount changes and
 * enabling the UIBigSmall effect for positive scores.
 */
using UnityEngine;

public class ScoreAll : MonoBehaviour {
	public int pcIndex;
	public TextMesh scoreText;
	public Transform scoreTextP;
	private int scoreTmp;
	UIBigSmall scoreTextPBigSmallcs;

	void Awake()
	{
		scoreTextPBigSmallcs = scoreTextP.GetComponent<UIBigSmall>();
	}

	void OnEnable()
	{
		// -1 forces the text to refresh on the first Update after enabling.
		scoreTmp = -1;
	}

	void Update () {
		if(scoreTmp != GameManager.scoreCount[pcIndex]){
			scoreTmp = GameManager.scoreCount[pcIndex];
			scoreText.text = GameManager.scoreCount[pcIndex].ToString();
			// A score of 0 leaves the effect as it was; this code never disables it.
			if(GameManager.scoreCount[pcIndex] > 0){
				scoreTextPBigSmallcs.enabled = true;
			}
		}
	}
}
