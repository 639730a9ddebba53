/*
 * A ScriptableObject asset, created from Unity's asset menu, that holds a list of dinosaur
 * entries; each entry has a name, attack, life span and speed values, and a multi-line
 * description.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DinosaurDetails", menuName = "DinosaurDetails", order = -1)]
public class DinosaurDetailsObject : ScriptableObject
{
    public List<DinosuarDetails> dinosaurDetails = new List<DinosuarDetails>();
   
}

[System.Serializable]
public class DinosuarDetails
{
    public string DinoName;
    public int AttackValue;
    public int LifeSpanValue;
    public int SpeedValue;
    [TextArea(5, 15)] public string DinoDetails;
}
