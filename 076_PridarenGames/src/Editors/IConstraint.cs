/*
 * Contract for a constraint that links input DOM objects to output DOM objects and exposes each
 * side as a list of references.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    public interface IConstraint : IDomObjectInterface
    {
        void AddInput(DomObject input);
        void RemoveInput(DomObject input);
        void AddOutput(DomObject output);
        void RemoveOutput(DomObject obj);
        IList<IDomObjectReference> InputList { get; }
        IList<IDomObjectReference> OutputList { get; }
    }
}
