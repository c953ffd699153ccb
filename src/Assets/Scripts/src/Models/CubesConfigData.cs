/*
 * Holds per-cube-type settings as a list of CubeConfig entries, each named by a CubeType value,
 * with a generator for placeholder entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using JsonFx.Json;

public class CubesConfigData
{
	public List<CubeConfig> cubesConfig;

	public CubesConfigData(){

	}

	public void DebugGenerateDefault(){
		cubesConfig = new List<CubeConfig>();
		// Creates entries for CubeType values 0 through 4 with every flag false, layer "Mid", both
		// scores 60, and DestroySwap set to the text "null" rather than a null reference.
		for(int i=0; i<5; i++){
			CubeConfig cc = new CubeConfig();
			cc.Name = ((CubeType)i).ToString();
			cc.IsMovable = false;
			cc.IsDesCombine = false;
			cc.IsDesCombineRd = false;
			cc.IsDesBlast = false;
			cc.IsDesBlastRd = false;
			cc.IsBlockBlast = false;
			cc.IsEmitBlastRd = false;
			cc.TileLayer = "Mid";
			cc.DestroySwap = "null";
			cc.BlastScore = 60;
			cc.CombineScore = 60;
			cubesConfig.Add(cc);
		}
	}

}

public class CubeConfig {
	[XmlAttribute]
	public string Name;
	
	public bool IsMovable;
	public bool IsDesCombine;
	public bool IsDesCombineRd;
	public bool IsDesBlast;
	public bool IsDesBlastRd;
	public bool IsBlockBlast;
	public bool IsEmitBlastRd;

	public int CombineScore;
	public int BlastScore;
	public string TileLayer;
	public string DestroySwap;
}
