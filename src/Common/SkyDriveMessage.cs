/*
 * MVVM Light message for cloud storage exchange, built either from a Type plus an optional
 * Procedure and FileFormat, or from a callback that takes those same three values. Each
 * constructor fills only its own properties.
 */
namespace CarTracking.Common
{
    using GalaSoft.MvvmLight.Messaging;
    using System;

    public class SkyDriveMessage : MessageBase
    {
        public SkyDriveMessage(Type type, Procedure? procedure, FileFormat? fileFormat)
        {
            Type = type;
            Procedure = procedure;
            FileFormat = fileFormat;
        }

        public SkyDriveMessage(Action<Type, Procedure?, FileFormat?> callback)
        {
            Callback = callback;
        }

        public Action<Type, Procedure?, FileFormat?> Callback { get; set; }

        public FileFormat? FileFormat { get; set; }

        public Procedure? Procedure { get; set; }

        public Type Type { get; set; }
    }
}
