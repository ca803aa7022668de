/*
 * Per-item component holding a description, three boolean flags, an equip slot and a price.
 */
using UnityEngine;

public class Item : MonoBehaviour {
	public string desc;
	public bool eb_ok;
	public bool un_ok;
	public bool pg_ok;
	public EQUIP_SLOT slot;
	public int price = 1;
}
