/*
 * Keeps a shared table of counts keyed by an ID and an optional name, loaded in Start from a main
 * file or its backup and written back on a timer. AddInfor finds or adds a row and raises a change
 * flag. Update saves the main file once 10 seconds have passed and a change is pending, then
 * SaveBackup writes the backup file 5 seconds later. The table is static but only created in
 * Start, so AddInfor needs an instance to have started first.
 */
using UnityEngine;
using System.Collections;

public class Framework_GameInformation : MonoBehaviour{

	public static Array2DString_Manager  DRAVALIX_Infor = null;

	public float		m_fTimePass = 0;

	public int	m_iTotalColumn = 3;

	private static bool bChange = false;

	private static int m_iTimesColumn = 0;

	void Start(){
	
		// The last column holds the count; with the default 3 columns, the ID is in column 0, the
		// name in column 1 and the count in column 2.
		m_iTimesColumn = m_iTotalColumn - 1;

		DRAVALIX_Infor = new Array2DString_Manager(0, m_iTotalColumn);

		// If the main file fails to load, the partly filled table is cleared and the backup is
		// tried; if both fail, the table stays empty.
		if(DRAVALIX_Infor.ArrayLoad("DRAVALIX_Statistic.txt", true, 0) == false){

			DRAVALIX_Infor.Clear();

			if(DRAVALIX_Infor.ArrayLoad("DRAVALIX_StatisticBackup.txt", true, 0) == false){

				DRAVALIX_Infor.Clear();
			}
		}

		bChange = false;
		m_fTimePass = 0;
	}

	void Update(){
	
		m_fTimePass += Time.deltaTime;

		// The timer is reset only after a save, so once 10 seconds have passed, a later change is
		// saved on the next frame.
		if(m_fTimePass >= 10){

			if(bChange == true){

				DRAVALIX_Infor.ArraySave("DRAVALIX_Statistic.txt");

				bChange = false;

				m_fTimePass = 0;

				StartCoroutine(SaveBackup());
			}
		}
	}

	IEnumerator SaveBackup(){

		// The backup is written 5 seconds after the main file, not in the same frame.
		yield return new WaitForSeconds(5f);

		DRAVALIX_Infor.ArraySave("DRAVALIX_StatisticBackup.txt");
	}

	public static void AddInfor(int iID, string strName = null, int iTimes = 1){
	
		int i;
		int index = -1;

		int iTemp;

		//Check the list.
		for(i = 0; i < DRAVALIX_Infor.iRowCount; i++){

			// With no name, the first row whose ID matches is used; with a name, column 1 must
			// match as well.
			if(strName == null && DRAVALIX_Infor.GetCell(i, 0) == iID.ToString()){

				index = i;

				break;
			}
			else if(DRAVALIX_Infor.GetCell(i, 0) == iID.ToString() && strName != null && DRAVALIX_Infor.GetCell(i, 1) == strName){

				index = i;

				break;
			}
		}

		//If there is not, add a new into list.
		if(index < 0){

			Array2DString_Manager ArrayTemp = null;

			ArrayTemp = new Array2DString_Manager(1, DRAVALIX_Infor.iColumnCount);

			ArrayTemp.SetCell(0, 0, iID.ToString());

			if(strName != null){

				ArrayTemp.SetCell(0, 1, strName);
			}

			ArrayTemp.SetCell(0, m_iTimesColumn, iTimes.ToString());

			DRAVALIX_Infor.Concat(ArrayTemp);
		}
		else{ //If there is, add iTimes to the times column.

			// A count cell that does not parse as an integer is overwritten with iTimes, not added
			// to.
			if(int.TryParse(DRAVALIX_Infor.GetCell(index, m_iTimesColumn), out iTemp)){

				iTemp += iTimes;

				DRAVALIX_Infor.SetCell(index, m_iTimesColumn, iTemp.ToString());
			}
			else{

				DRAVALIX_Infor.SetCell(index, m_iTimesColumn, iTimes.ToString());
			}
		}

		bChange = true;
	}

	//Clear all the game information.
	public static void ClearInfor(){
	
		DRAVALIX_Infor.Clear();
	}
}
