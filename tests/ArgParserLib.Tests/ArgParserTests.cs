/*
 * Tests ArgParser with two descriptors: how it reads arguments by full or short name, how it falls
 * back to defaults, and which exceptions it throws for bad command lines and bad descriptors.
 * Parser builds a new parser for each case, because a parser keeps what it read from Run.
 */
using System;
using ArgParserLib;
using NUnit.Framework;

namespace ArgParserLib.Tests
{
    public class ArgParserTests
    {
        /// <summary>
        /// "input" (short "i") is a required string with default "", and "count" (short "c") is an
        /// optional int with default 3.
        /// </summary>
        private static ArgParser Parser()
        {
            ArgParser p = new ArgParser();
            p.AddArgument(new ArgDescriptor("input", "i", typeof(string), true, "", "in"));
            p.AddArgument(new ArgDescriptor("count", "c", typeof(int), false, 3, "count"));
            return p;
        }

        [Test]
        public void ReadsFullAndShortNamesAndFallsBackToDefaults()
        {
            ArgParser p = Parser();
            p.Run(new[] { "-i", "a.scene" });
            Assert.AreEqual("a.scene", p.GetArgument("input").Value);
            Assert.IsTrue(p.GetArgument("input").Found);
            // When count is not given, Value holds its default of 3 and Found is false.
            Assert.AreEqual(3, p.GetArgument("count").Value);
            Assert.IsFalse(p.GetArgument("count").Found);

            p = Parser();
            // Full names also take a single dash and can come in any order; GetArgument accepts
            // the short name "c".
            p.Run(new[] { "-count", "7", "-input", "b" });
            Assert.AreEqual(7, p.GetArgument("c").Value);
        }

        [Test]
        public void RejectsBadCommandLines()
        {
            Assert.Throws<ArgParserMissingRequiredException>(() => Parser().Run(new[] { "-c", "1" }));
            Assert.Throws<ArgParserUnexpectedArgumentException>(() => Parser().Run(new[] { "-i", "a", "-x", "1" }));
            // A bare value with no flag before it counts as an unexpected argument.
            Assert.Throws<ArgParserUnexpectedArgumentException>(() => Parser().Run(new[] { "a" }));
            Assert.Throws<ArgParserBadValueException>(() => Parser().Run(new[] { "-i", "a", "-c", "many" }));
            // A flag at the end with no value after it is reported as a bad value.
            Assert.Throws<ArgParserBadValueException>(() => Parser().Run(new[] { "-i" }));
        }

        [Test]
        public void RejectsBadDescriptors()
        {
            Assert.Throws<ArgDescriptorValidateException>(() => new ArgParser().AddArgument(new ArgDescriptor("x", "x", null, false, null, "")));
            // The default "3" is a string, which does not match the declared int type.
            Assert.Throws<ArgDescriptorValidateException>(() => new ArgParser().AddArgument(new ArgDescriptor("x", "x", typeof(int), false, "3", "")));
            Assert.Throws<ArgDescriptorValidateException>(() => new ArgParser().AddArgument(new ArgDescriptor()));
        }
    }
}
