/*
 * Declares an empty MonoBehaviour that adds no behavior of its own.
 */
using UnityEngine;

public class ExceptionViewer : MonoBehaviour
{
}
