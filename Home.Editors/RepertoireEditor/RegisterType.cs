namespace Home.Editors.RepertoireEditor.Repertoire.SchemaTypes
{
    /// <summary>
    /// A register declared in a repertoire: a named value that conditions read and outputs set.
    /// </summary>
    public class RegisterType
    {
        public string Name { get; set; }
    }
}
