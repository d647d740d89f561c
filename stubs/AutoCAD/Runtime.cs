// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime), written for PrilaRen's callers; not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public enum ErrorStatus { InvalidInput, KeyNotFound, DuplicateKey, NotApplicable, WasErased, InvalidIndex, FilerError, NullObjectId }

    public class Exception : System.Exception
    {
        /// <summary>
        /// The status becomes only the message text; AutoCAD's exception also keeps it in an
        /// ErrorStatus property, which this stub does not have.
        /// </summary>
        public Exception(ErrorStatus status) : base(status.ToString()) { }
        public Exception(ErrorStatus status, string message) : base(message) { }
    }
}
