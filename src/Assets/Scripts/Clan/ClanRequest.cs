/*
 * A chat message that also carries an integer ID for a clan request.
 */
using UnityEngine;


public class ClanRequest:ChatMessage
{
    public int ID;
	

	
}
