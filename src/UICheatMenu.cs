/*
 * An empty MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;

using P31Store;
using Prime31;

public class UICheatMenu : MonoBehaviour
{

}
