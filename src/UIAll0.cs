/*
 * Holds per-player power counts for a match, which PowerAll reads to draw its bars. In game 1,
 * enabling clears the counts and assigns the two mark textures in random order. Adding power up to
 * 10 or more switches that player's paddle texture.
 */
using UnityEngine;

public class UIAll0 : MonoBehaviour {
	public int whichGame;
	public GameAll0 gameAllcs;
	public TextMesh[] scoreText;

	public GameObject[] winWord;
	public MeshRenderer[] biaoRender = new MeshRenderer[2];
	public float[] powerCount = new float[2];
	public Texture2D[] biaoTex = new Texture2D[2];


	void Awake()
	{
		whichGame = gameAllcs.whichGame;
	}

	void OnEnable()
	{
		if(whichGame == 1){
			for(int i=0;i<powerCount.Length;i++){
				powerCount[i] = 0f;
			}
			if(Random.value > 0.5f){
				biaoRender[0].material.mainTexture = biaoTex[0];
				biaoRender[1].material.mainTexture = biaoTex[1];
			}else{
				biaoRender[1].material.mainTexture = biaoTex[0];
				biaoRender[0].material.mainTexture = biaoTex[1];
			}
		}
	}

	public void AddPowerCount(int pcIndex,int addValue)
	{
		powerCount[pcIndex] += addValue;
		// Fires on every add made while the count is at or above 10, not only when it first
		// reaches 10.
		if(powerCount[pcIndex] >= 10){
			gameAllcs.sceneAllcs.playerBlockcs[pcIndex].ChangeBlockTex(1);
		}
	}

	public void ReducePowerCount(int pcIndex,int reduceValue)
	{
		powerCount[pcIndex] -= reduceValue;
		// Clamps at zero: for example, 3 minus 5 gives 0.
		if(powerCount[pcIndex] < 0){
			powerCount[pcIndex] = 0f;
		}
	}
}
