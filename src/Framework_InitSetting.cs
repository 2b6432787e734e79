/*
 * On first launch, copies every setting file named in a list from streaming assets into the
 * setting folder, then asks an Android Java class to restart the app. Once the list file exists in
 * the setting folder, it loads scene 1 straight away instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;

public class Framework_InitSetting : MonoBehaviour {

	void Awake(){
	
		GlobalSetting.GetSettingPath();

		GlobalSetting.GetTotalPlayers();

		GlobalSetting.GetLanguage();

		if (Directory.Exists (GlobalSetting.strSettingPath) == false) {
		
			Directory.CreateDirectory (GlobalSetting.strSettingPath);
		}

		// The list file's presence in the setting folder is what marks the copy as already done.
		if (File.Exists(GlobalSetting.strSettingPath + "DRAVALIX_SettingFileList.ini") == false) {
		
			StartCoroutine (copyAsset2SDcard ());
		} else {
		
			SceneManager.LoadScene (1);
		}
	}

	IEnumerator copyAsset2SDcard() {
		WWW www = new WWW(Application.streamingAssetsPath + "/Setting/DRAVALIX_SettingFileList.ini");
		yield return www;

		string strTemp = www.text;

		// Entries are separated by ';'; an entry such as "A/b.ini" needs its folder "A/" created
		// before the file is written.
		string[] strFileList = strTemp.Split(";"[0]);


		for(int i = 0; i < strFileList.Length; i++){
			int iSlashIndex = strFileList[i].IndexOf("/");
			if(iSlashIndex > 0){

				// Only the part before the first slash is taken, so one folder level is created.
				string strTempFolder = strFileList[i].Substring(0, iSlashIndex) + "/";

				if(Directory.Exists(GlobalSetting.GetSettingPath() + strTempFolder) == false){

					Directory.CreateDirectory(GlobalSetting.GetSettingPath() + strTempFolder);
				}
			}


			www = new WWW(Application.streamingAssetsPath + "/Setting/" + strFileList[i]);
			yield return www;

			// FileMode.Create overwrites a file already at that path.
			FileStream fs = new FileStream(GlobalSetting.strSettingPath + strFileList[i], FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
			fs.Write(www.bytes, 0, www.bytes.Length);
			fs.Close();
		}

		// The restart is requested only after every file has been written; 2000 is passed
		// unchanged to the Java restart method.
		AndroidJavaClass restartClass = new AndroidJavaClass("com.DRAVALIX.RestartGame.Restart");
		AndroidJavaObject restart = restartClass.CallStatic<AndroidJavaObject>("getInstance",gameObject.name);
		restart.Call("restart",2000);
	}
}
