/*
 * Declares ReceiptValidatorScript as a component with no members, so attaching it adds no
 * behavior.
 */
using UnityEngine;
using Valtelor;
using Valtelor.Services;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;


public class ReceiptValidatorScript : MonoBehaviour
{
}
