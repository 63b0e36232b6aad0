/*
 * Start, Update and the three button handlers have empty bodies, so the component does nothing.
 */
using UnityEngine;

public class CardListCards : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }

    void OnButtonPressed(Vector3 dest)
    {

    }

    void OnButtonMoved(Vector3 dest)
    {
    }

    void OnButtonReleased(Vector3 dest)
    {

    }
}
