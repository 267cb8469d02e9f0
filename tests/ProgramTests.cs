/*
 * Runs the MFlashUpdPkgSigCreator entry point in-process with command-line arguments and checks
 * the signature file it writes, its console message and its exceptions. Each test goes through
 * Run, which resets the program's static state and passes the real exception on to the test.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace MFlashUpdPkgSigCreator.Tests
{
    // One class, so xunit runs these one at a time: the program keeps its settings in static fields,
    // which Run clears first, as a fresh start would.
    public class ProgramTests : IDisposable
    {
        private readonly string output = Path.GetTempFileName();

        public void Dispose() => File.Delete(output);

        private static void Run(params string[] args)
        {
            MethodInfo main = Assembly.Load("MFlashUpdPkgSigCreator").EntryPoint;
            // Sets every non-public static field on the entry point's class to null, so no values
            // are left over from an earlier test.
            foreach (FieldInfo field in main.DeclaringType.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                field.SetValue(null, null);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the program's own exception instead of the reflection wrapper, so
                // Assert.Throws sees its real type.
                throw e.InnerException;
            }
        }

        [Fact]
        public void WritesTheSignatureRecordAndReportsSuccess()
        {
            var console = new StringWriter();
            Console.SetOut(console);
            Run("/i", "1.02", "/o", output);
            // The record is the prefix, then one byte holding the total length, then the version:
            // 6 + 1 + 4 = 11 (0x0b).
            Assert.Equal(Convert.FromHexString("246d46557024" + "0b" + "312e3032"), File.ReadAllBytes(output));
            Assert.Equal("Create M-Flash update package signature successfully.", console.ToString().Trim());
        }

        [Fact]
        public void SkipsUnrecognizedArgumentsAndKeepsTheLastValueOfAFlag()
        {
            Run("/i", "1.00", "/x", "/i", "2.5", "/o", output);
            // Here the length byte is 6 + 1 + 3 = 10, which is '\n'.
            Assert.Equal("$mFUp$\n2.5", File.ReadAllText(output));
        }

        [Fact]
        public void KeepsTheOldFileWhenTheVersionIsMissing()
        {
            File.WriteAllText(output, "old");
            Assert.Throws<ArgumentNullException>(() => Run("/o", output));
            Assert.Equal("old", File.ReadAllText(output));
        }

        [Fact]
        public void ReplacesALongerExistingFileWhole()
        {
            File.WriteAllBytes(output, new byte[100]);
            Run("/i", "1.02", "/o", output);
            Assert.Equal(11, new FileInfo(output).Length);
        }

        [Theory]
        [InlineData('\u0100', 1)]
        [InlineData('9', 249)]
        public void CharacterAbove255OrRecordOver255BytesOverflows(char character, int count)
        {
            // 249 characters give 6 + 1 + 249 = 256 bytes, one more than the length byte can hold.
            Assert.Throws<OverflowException>(() => Run("/i", new string(character, count), "/o", output));
        }
    }
}
