/*
 * Unity component with empty Start and Update callbacks; it does no work.
 */
using UnityEngine;

public class SocialAuthenticatedMessage : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
