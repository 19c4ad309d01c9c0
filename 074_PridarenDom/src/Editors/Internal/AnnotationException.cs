/*
 * Declares a plain exception type with the usual constructors: none, a message, a message with an
 * inner exception, and the serialization constructor.
 */
using System;

namespace Pridaren.Dom.Editors.Internal
{
    public class AnnotationException : Exception
    {
        public AnnotationException() { }
        public AnnotationException(string message) : base(message) { }
        public AnnotationException(string message, Exception inner) : base(message, inner) { }
        protected AnnotationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }		
    }
}
