/*
 * Defines an XML-mapped city record holding its type, grid X/Y and ID, and a MapObject base class
 * whose OnPress does nothing unless a subclass overrides it.
 */
using UnityEngine;
using System.Xml.Serialization;
using gs;

public class CityInfo {
	[XmlAttribute ("CityType")]
	public int CityType;
	
	[XmlAttribute("X")]
	public int X;
	
	[XmlAttribute( "Y" )]
	public int Y;
	
	[XmlAttribute("CityID")]
	public int CityID;
}

public class MapObject : MonoBehaviour
{
    public virtual void OnPress()
    {

    }
}
