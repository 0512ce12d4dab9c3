/*
 * A chat message that also carries an integer ID for a clan invite.
 */
using UnityEngine;



public class ClanInvite : ChatMessage
{
    public int ID;
	
}
