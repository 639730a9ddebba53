/*
 * Enables the attached Animator when PlayAnim is called, which lets its animation play.
 */
using UnityEngine;

public class Buliding : MonoBehaviour
{
    public void PlayAnim()
    {
        GetComponent<Animator>().enabled = true;
    }
}
