/*
 * Entity class whose rows carry only a Guid operation key.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class C__RefactorLog
    {
        public System.Guid OperationKey { get; set; }
    }
}
