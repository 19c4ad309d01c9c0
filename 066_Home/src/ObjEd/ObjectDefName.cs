namespace Home.Object
{
    /// <summary>
    /// The display name of an object in one language (e.g. "en-GB"): the phrase of the localised
    /// item that the header's "name" value keys; null when there is none.
    /// </summary>
    public static class ObjectDefName
    {
        public static string GetName(this IObjectDef obj, string language)
        {
            ObjectComponent header = obj.GetComponent("header");
            object key = header == null ? null : header.GetData("name");
            ObjectLocalisedItem name = key == null ? null : obj.GetLocalisedItem(key.ToString());
            return name == null ? null : name.GetLocalisedPhrase(language);
        }
    }
}
