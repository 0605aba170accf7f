// Stand-in for ProFlare's ProFlare: one lens flare, data only.
using UnityEngine;

public class ProFlare : MonoBehaviour
{
}
