/*
 * Tags a hex object with an integer type identifier for other code.
 */
using UnityEngine;

public class HexObject : MonoBehaviour
{
	public int TypeID;
}
