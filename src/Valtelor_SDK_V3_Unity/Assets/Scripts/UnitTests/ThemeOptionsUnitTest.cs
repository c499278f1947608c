/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using Valtelor;
using Valtelor.Services.Responses.Common;
using UnityEngine;

public class ThemeOptionsUnitTest : UnityEngine.MonoBehaviour
{
}
