/*
 * Keeps a set of numeric bonus values keyed by effect ID, with a parallel ID list that records the
 * order of first insertion. SummEffect adds an amount to an existing entry or creates it, so it is
 * the call to use when an ID may already be present. Lookups by ID or by position return the
 * shared EmptyNode when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusEffect  {
    
    Dictionary<int,StatNode> EffectList = new Dictionary<int, StatNode>();
    public List<int> EffectIDList = new List<int>();
    
    StatNode EmptyNode = new StatNode();

    public BonusEffect() {
        
    }
    public void AddEffect(int id, float effect) {
        StatNode node = new StatNode();
        node.ID = id;
        node.Value = effect;
        // Dictionary.Add throws on a duplicate ID, so calling this twice with the same id fails
        // here and leaves EffectIDList unchanged.
        EffectList.Add(id, node);
        EffectIDList.Add(id);
    }

  public void SummEffect(int id, float effect) {
        
        if (EffectList.ContainsKey(id)) {
            StatNode node = EffectList[id];
            node.Value += effect;
            // The node is written back into the dictionary so the new total is stored under the
            // ID.
            EffectList[id] = node;
        } else {
            AddEffect(id, effect);
        }
        
    }

    public void ResetEffect(int id) {
        if (EffectList.ContainsKey(id)) {
            StatNode node = EffectList[id];
            // Only the value is zeroed; the ID stays in both collections, so GetCount and index
            // lookups still include it.
            node.Value = 0;
            EffectList[id] = node;
        }
    }

    public int GetCount() {
        return EffectList.Count;
    }

    public StatNode GetEffectAtIndex(int index) {
        if (index >= 0 && index < EffectIDList.Count) {
            // Index order is insertion order: after AddEffect(7, …) and then AddEffect(3, …),
            // index 0 gives ID 7 and index 1 gives ID 3.
            int id = EffectIDList[index];
            StatNode node = EffectList[id];
            return node;
        }
        return EmptyNode;

    }

    public StatNode GetEffect(int id)
    {
        if (EffectList.ContainsKey(id))
        {
            return EffectList[id];
        }
        return EmptyNode;
    }
   
}
