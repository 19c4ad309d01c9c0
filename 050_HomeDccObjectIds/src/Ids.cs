/*
 * Answers lookups about character components, rigs and furniture from the XML document that
 * HomeIdsDoc.Get loads once and then reuses. Every query builds an XPath expression and hands it
 * to GetValues, which collects the matching attribute values and can upper- or lower-case them.
 * GetValue keeps only the first of those values. Lookups by id or alt lower-case both the stored
 * attribute and the argument, so matching ignores letter case while the returned value keeps its
 * stored case. The Is* checks compare a lowered argument against lowered id lists, and each call
 * runs its query again on the cached document.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Home.Dcc.Object.Ids
{
    public class Ids
    {
        /// <summary>
        /// Selects how GetValues cases each returned value; Original passes it through unchanged.
        /// </summary>
        private enum CharacterCase
        {
            Upper = 0,
            Lower = 1,
            Original = 2
        } ;

        // This was needed so that all the xpath could be searching on lower case but returned the right case.
        private const string TranslateToLower = "'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz'";

        // Quotes a value as an XPath string literal, whatever quotes it holds.
        private static string ToXPathLiteral(string value)
        {
            // With no single quote the value can sit inside single quotes as is.
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            // If single quotes are present but no double quotes, wrapping in double quotes keeps
            // it one literal, e.g. O'Brien becomes "O'Brien".
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            // XPath 1.0 literals have no escape, so a value holding both quote kinds is split at
            // each single quote and rejoined, e.g. a'b"c becomes concat('a', "'", 'b"c').
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        private static List<string> GetValues(string xpath, CharacterCase characterCase)
        {
            // The XPath ends in an attribute step, so each node's Value is that attribute's text.
            XmlNodeList _nodes = HomeIdsDoc.Get().SelectNodes(xpath);
            // Stays empty when nothing matches, so callers never receive null from here.
            List<string> returnValues = new List<string>();

            foreach (XmlNode _node in _nodes)
            {
                switch (characterCase)
                {
                    case CharacterCase.Lower:
                        returnValues.Add(_node.Value.ToLower());
                        break;
                    case CharacterCase.Upper:
                        returnValues.Add(_node.Value.ToUpper());
                        break;
                    case CharacterCase.Original:
                        returnValues.Add(_node.Value);
                        break;
                }
            }

            return returnValues;
        }

        private static string GetValue(string xpath, CharacterCase characterCase)
        {
            List<string> values = GetValues(xpath, characterCase);

            // Returns null when no element matches; with several matches, document order decides
            // and later ones are dropped.
            if (values.Count == 0)
            {
                return null;
            }

            return values[0];
        }

        private static List<string> GetComponentIds(CharacterCase characterCase)
        {
            // Takes every CharComp whatever its category, unlike the public GetComponentIds, which
            // joins only body and face ids.
            string xpath = "/HomeIds/CharComps/CharComp/@id";

            return GetValues(xpath, characterCase);
        }

        private static List<string> GetBodyComponentIds(CharacterCase characterCase)
        {
            string xpath = "/HomeIds/CharComps/CharComp[@category='body']/@id";

            return GetValues(xpath, characterCase);
        }

        private static List<string> GetFaceComponentIds(CharacterCase characterCase)
        {
            string xpath = "/HomeIds/CharComps/CharComp[@category='face']/@id";

            return GetValues(xpath, characterCase);
        }

        private static List<string> GetRigIds(CharacterCase characterCase)
        {
            string xpath = "/HomeIds/CharRigs/CharRig/@id";

            return GetValues(xpath, characterCase);
        }

        public static string GetComponentAltFromId(string id)
        {
            // Expands to translate(@id, 'ABC…', 'abc…') = 'literal', folding only the letters A to
            // Z on the stored side before comparing with the lowered argument.
            string xpath = String.Format("/HomeIds/CharComps/CharComp[translate(@id, {0}) ={1}]/@alt",
                                         TranslateToLower, ToXPathLiteral(id.ToLower()));
            return GetValue(xpath, CharacterCase.Original);
        }

        public static string GetComponentDefaultChipsFromId(string id)
        {
            string xpath = String.Format("/HomeIds/CharComps/CharComp[translate(@id, {0}) ={1}]/@defaultchips",
                                         TranslateToLower, ToXPathLiteral(id.ToLower()));
            return GetValue(xpath, CharacterCase.Original);
        }

        public static string GetComponentSlotsFromId(string id)
        {
            string xpath = String.Format("/HomeIds/CharComps/CharComp[translate(@id, {0}) ={1}]/@slots",
                                         TranslateToLower, ToXPathLiteral(id.ToLower()));
            return GetValue(xpath, CharacterCase.Original);
        }

        public static string GetComponentIdFromAlt(string alt)
        {
            string xpath = String.Format("/HomeIds/CharComps/CharComp[translate(@alt, {0}) ={1}]/@id",
                                         TranslateToLower, ToXPathLiteral(alt.ToLower()));
            return GetValue(xpath, CharacterCase.Original);
        }

        public static List<string> GetFurnitureApplianceIds()
        {
            string xpath = "/HomeIds/FurnAppliances/FurnAppliance/@id";

            return GetValues(xpath, CharacterCase.Original);
        }

        public static List<string> GetFurnitureCategoryIds()
        {
            string xpath = "/HomeIds/FurnCategories/FurnCategory/@id";

            return GetValues(xpath, CharacterCase.Original);
        }

        public static List<string> GetBodyComponentIds()
        {
            return GetBodyComponentIds(CharacterCase.Original);
        }

        public static List<string> GetFaceComponentIds()
        {
            return GetFaceComponentIds(CharacterCase.Original);
        }

        public static List<string> GetComponentIds()
        {
            List<string> _allComponents = new List<string>();

            // Body ids come first and face ids follow, so a component listed in both categories
            // appears twice.
            _allComponents.AddRange(GetBodyComponentIds());
            _allComponents.AddRange(GetFaceComponentIds());

            return _allComponents;
        }

        public static List<string> GetRigIds()
        {
            return GetRigIds(CharacterCase.Original);
        }

        public static string[] GetComponentSlots(string componentId)
        {
            // Splits on single spaces only, so slots "a b" give ["a", "b"] and a doubled space
            // yields an empty entry.
            return GetComponentSlotsFromId(componentId).Split(" ".ToCharArray());
        }

        public static bool IsBodyComponentId(string id)
        {
            // Both sides are lowered, so "Head" matches a stored "head".
            return Ids.GetBodyComponentIds(CharacterCase.Lower).Contains(id.ToLower());
        }

        public static bool IsFaceComponentId(string id)
        {
            return Ids.GetFaceComponentIds(CharacterCase.Lower).Contains(id.ToLower());
        }

        public static bool IsComponentId(string id)
        {
            // Uses the private overload, so ids of any category count, not only body and face.
            return Ids.GetComponentIds(CharacterCase.Lower).Contains(id.ToLower());
        }

        public static bool IsRigId(string id)
        {
            return Ids.GetRigIds(CharacterCase.Lower).Contains(id.ToLower());
        }
    }
}
