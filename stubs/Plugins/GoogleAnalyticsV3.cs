// Stands in for the analytics plug-in: a behaviour the scene can hold that sends nothing. Not the
// real plug-in.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
}
