/*
 * Sends a POST for the purchase item list. Initialize queues a fixed set of six purchase types,
 * and Validate folds the queued list into the PurchaseTypes string before the base validation
 * runs.
 */
using UnityEngine;

using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

using Valtelor.Services.Exceptions;
using System.Collections.Generic;


namespace Valtelor
{
    public class GetPurchaseItemsRequest : APIRequest
    {
        /// <summary>
        /// Collects purchase types through AddParamsToList. Validate turns the list into
        /// PurchaseTypes.
        /// </summary>
        List<string> PurchaseTypeList = new List<string>();

        public GetPurchaseItemsRequest()
        { 
           
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/purchase/list", APIRequest.API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;

            // Runs each time Initialize runs, queuing the full type set.
            AddPurchaseTypeByOS();
        }

        //Request
        [DefaultValue("")]
        [FieldData("purchaseType")]
        [Optional]
        public string PurchaseTypes { get; set; }

        public override bool Validate()
        {
            // Folding happens before base.Validate, so the base check sees the combined string.
            PurchaseTypes = ListToString(PurchaseTypes, ref PurchaseTypeList);
            return base.Validate();
        }

        public void AddPurchaseTypeByOS()
        {
            var types = new List<PurchaseType>();
            // Every type is queued regardless of the build: IOS, AMAZON, GOOGLE, MAC, WP8 and
            // VALTELOR, in that order.
            types.Add(Valtelor.PurchaseType.IOS);
            types.Add(Valtelor.PurchaseType.AMAZON);
            types.Add(Valtelor.PurchaseType.GOOGLE);
            types.Add(Valtelor.PurchaseType.MAC);
            types.Add(Valtelor.PurchaseType.WP8);
            types.Add(Valtelor.PurchaseType.VALTELOR);
           AddPurchaseTypes(types.ToArray());
        }

        public void AddPurchaseTypes(params PurchaseType[] types)
        {
            this.AddParamsToList<PurchaseType>(ref PurchaseTypeList, types);
        }
    }
}
