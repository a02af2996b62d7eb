/*
 * Marks a method with a fixed description string that can be read through reflection. It applies
 * to methods only.
 */
using System;

namespace TrackIS.SharedMethods.Domain.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PollingMethodAttribute : Attribute
    {
        public PollingMethodAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }
}
