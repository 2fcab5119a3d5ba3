using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class InterventionProvider : SimpleObjectProvider<Intervention>
    {
        public InterventionProvider() : base(intervention => intervention.Guid)
        {
        }

        public List<Intervention> GetAllForUser(int userId)
        {
            return GetAll().Where(intervention => intervention.UserId == userId).ToList();
        }

        /// <summary>
        /// The interventions that meet each criterion given; a null criterion does not filter.
        /// </summary>
        public List<Intervention> GetFiltered(InterventionSelectionCriteria criteria)
        {
            return GetAll().Where(intervention =>
                (criteria.InitialUserId == null || intervention.UserId >= criteria.InitialUserId) &&
                (criteria.FinalUserId == null || intervention.UserId <= criteria.FinalUserId) &&
                (criteria.Concluded == null || intervention.Concluded == criteria.Concluded) &&
                (criteria.External == null || intervention.External == criteria.External)).ToList();
        }

        /// <summary>
        /// The intervention with that guid, null when the text is not a guid.
        /// </summary>
        public Intervention Get(string guid)
        {
            return Guid.TryParse(guid, out Guid parsed) ? Get(parsed) : null;
        }

        /// <summary>
        /// A new intervention gets the next free Id.
        /// </summary>
        public override bool Save(Intervention intervention, bool isNew)
        {
            if (isNew)
            {
                intervention.Id = NextId(stored => stored.Id);
            }

            return base.Save(intervention, isNew);
        }

        public List<ServiceOrderDetail> GetDocumentDetails(Intervention intervention)
        {
            string data = Store.Read(nameof(ServiceOrderDetail), intervention.Guid.ToString()).FirstOrDefault();
            return data == null ? new List<ServiceOrderDetail>() : JsonConvert.DeserializeObject<List<ServiceOrderDetail>>(data);
        }

        /// <summary>
        /// Stores the details of an intervention, in place of those it had.
        /// </summary>
        public void SaveDetailsForInterventionGuid(Guid guid, List<ServiceOrderDetail> details)
        {
            Store.Execute("INSERT OR REPLACE INTO Entity (Type, Key, Data) VALUES ($type, $key, $data)", nameof(ServiceOrderDetail), guid.ToString(), JsonConvert.SerializeObject(details));
        }
    }
}
