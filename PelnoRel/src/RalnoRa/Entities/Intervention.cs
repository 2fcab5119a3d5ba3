/*
 * An intervention keyed in the store by Guid, with a separate numeric Id and the UserId that
 * filters match.
 */
using System;

namespace RalnoRa.Entities
{
    public class Intervention
    {
        public Guid Guid { get; set; }

        public int Id { get; set; }

        public int UserId { get; set; }

        public string Description { get; set; }

        public bool Concluded { get; set; }

        public bool External { get; set; }
    }
}
