/*
 * Holds an inspector-editable list of AI vehicle GameObjects and has no behaviour of its own.
 */
using DinoTrex;
using DinoTrex.AI;
using System.Collections.Generic;
using UnityEngine;

public class AIVehiclesManager : MonoBehaviour
{
    private GameObject EnemyObject;

    public List<GameObject> AllAIVehicles = new List<GameObject>();
}
