/*
 * At start, waits two seconds, then begins loading the scene named Main asynchronously.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartAll : MonoBehaviour
{
	public GameObject warning;

	public GameObject DRAVALIX;

	public TextMesh verText;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(2f);
		SceneManager.LoadSceneAsync("Main");
	}
}
