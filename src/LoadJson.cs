using System.Collections.Generic;
using UnityEngine; 

public  class LoadJson : MonoBehaviour {  
	//第一步分析Texture PAcker Exproter json 文本文件
	public static List<structTexturePacker> mTexturePackerInfo = null;
} 
