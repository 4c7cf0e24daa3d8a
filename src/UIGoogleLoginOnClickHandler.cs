/*
 * Login handler variant whose Login override has an empty body.
 */
using UnityEngine;

public class UIGoogleLoginOnClickHandler : UILoginOnClickHandler
{
    protected override void Login()
    {
    }
}
