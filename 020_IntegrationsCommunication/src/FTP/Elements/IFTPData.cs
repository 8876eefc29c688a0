/*
 * Contract for an FTP operation that runs through Execute and reports failure through HasError and
 * Error.
 */
using System;

namespace IntegrationsCommunication.FTP.Elements
{
    public interface IFTPData
    {
        bool HasError { get; set; }
        Exception Error { get; set; }
        Uri RootUri { get; set; }

        void Execute();
    }
}
