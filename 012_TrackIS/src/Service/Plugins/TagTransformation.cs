/*
 * Wraps an ITagDataTransformation plugin. TagTransformation passes each tag name to the plugin and
 * returns whatever the plugin gives back, and TransformationStatus holds a success flag with any
 * exception.
 */
using Symbol.RFID3;
using System;

namespace TrackIS.Service.Plugins
{
    public class TransformationStatus
    { 
        public bool success;
        public Exception exception;
    }
    public class TagTransformation
    {
        private readonly ITagDataTransformation pluginMapper;

        public TagTransformation(ITagDataTransformation stringMapper)
        {
            pluginMapper = stringMapper;
        }

        public object Transform(string tagName)
        {
            return pluginMapper.TransformTAGName(tagName);
        }
    }
}
