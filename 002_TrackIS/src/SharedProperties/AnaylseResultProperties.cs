/*
 * Pairs a property name with an integer id through plain properties over private fields.
 */
using System;

namespace TrackIS.SharedProperties
{
    public class AnaylseResultProperties
    {
        private String propertyName;
        private int propertyId;

        public string PropertyName { get => propertyName; set => propertyName = value; }
        public int PropertyId { get => propertyId; set => propertyId = value; }
    }
}
