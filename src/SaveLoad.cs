using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SaveLoad : MonoBehaviour {

	Hero hero1; // test object that's being saved/loaded

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Saves to persistentDataPath so it survives after the application closes.
	/// </summary>
	/// <param name="h">The hero to save.</param>
	public void Save (Hero h) {
		BinaryFormatter b = new BinaryFormatter();
		// File.Create replaces any existing save.dat, so each call keeps only the hero saved last.
		FileStream f = File.Create(Application.persistentDataPath + "/save.dat");
		// BinaryFormatter needs Hero and everything it holds to be marked serializable.
		b.Serialize(f, h);
		f.Close();
	} // closes Save()

} // closes class SaveLoad
