/*
 * Sends a POST for a consumer's connection groups, for an account given by id or email. Filters
 * added through AddFilter are kept as enum names in a list. PrepareRequest joins them into
 * ResponseFilters just before the base preparation runs.
 */
using UnityEngine;
using System;

using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;
using Newtonsoft.Json;

using Valtelor.Services.Exceptions;
using System.Collections.Generic;
using Valtelor.Models.Leaderboard;


namespace Valtelor
{
    public class GetGroupsRequest : APIRequest
    {

        /// <summary>
        /// Holds the names passed to AddFilter, in the order they were added; duplicates are kept.
        /// </summary>
        List<String> FilterList = new List<String>();

        /// <summary>
        /// Chains with account id 0L, which the ConnectionAccountId property is tagged to be
        /// ignored on.
        /// </summary>
        public GetGroupsRequest()
            : this(0L)
        {
            
        }

        public GetGroupsRequest(long accountId)
        : base(RequestType.None)
        {
            ConnectionAccountId = accountId;
        }

        public override void Initialize()
        {
            base.Initialize();
            API = string.Format("/api/{0}/consumer/connection/group/get", APIRequest.API_VERSION);
            RequiresValidIdentifier = true;
            IsPost = true;
        }
        //Request
        [Optional]
        [FieldData("connectionAccountEmail")]
        [IgnoreOnValues(null, "")]
        [DefaultValue("")]
        public string ConnectionAccountEmail { get; set; }

        [FieldData("connectionAccountId")]
        [IgnoreOnValues(0L)]
        [DefaultValue(0L)]
        [Optional]
        public long ConnectionAccountId { get; set; }

        [Optional]
        [DefaultValue("")]
        [IgnoreOnValues(null,"")]
        [FieldData("responseFilters")]
        public string ResponseFilters { get; set; }

        public override void PrepareRequest()
        {
            // With no filters added, ResponseFilters keeps any value set directly; otherwise the
            // joined list overwrites it. Filters A then B give "A,B".
            if (FilterList.Count > 0)
            {
                ResponseFilters =  String.Join(",", FilterList.ToArray());
            }
            // Joining happens first, so the base preparation sees the final string.
            base.PrepareRequest();
        }

        public void AddFilter(ProfileFilters filter) 
        {
            FilterList.Add(filter.ToString());
        }
    }
}
