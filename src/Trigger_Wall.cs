/*
 * Fades a group of walls when Shuyan enters this trigger and restores them on exit, by firing
 * FadeDown or FadeUp on every Animator found under WallFadeGrp. The Animators are collected once,
 * in Start.
 */
using UnityEngine;

public class Trigger_Wall : MonoBehaviour
{
    public GameObject WallFadeGrp;
    public Animator[] WallChild;

    // Use this for initialization
    void Start()
    {
        FindChild();
    }

    void FindChild()
    {
        // GetComponentsInChildren includes WallFadeGrp itself and, by default, only active
        // objects.
        WallChild = WallFadeGrp.GetComponentsInChildren<Animator>();
    }

    void ApplyFadeDown()
    {
        foreach (Animator FaderChild in WallChild)
        {
            FaderChild.SetTrigger("FadeDown");
        }
    }

    void ApplyFadeUp()
    {
        foreach (Animator FaderChild in WallChild)
        {
            FaderChild.SetTrigger("FadeUp");
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == GameManager.Instance.Shuyan.gameObject)
        {
            ApplyFadeDown();
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject == GameManager.Instance.Shuyan.gameObject)
        {
            ApplyFadeUp();
        }
    }
}
