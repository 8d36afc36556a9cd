using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using ChannelControl.ViewModel;
using Xunit;

namespace VallaTro.Tests
{
    public class ChannelControlTests
    {
        /// <summary>
        /// WPF finds ChannelControl's template in its assembly's themes/generic.baml. There, the
        /// TypeInfo record (0x1D: id, assembly, length-prefixed name) gives ChannelControl its type
        /// id, and the dictionary's key record (0x27, DefAttributeKeyType) names that id for the
        /// element that starts after it (0x03), the Style (WPF's known type id -620).
        /// </summary>
        [Fact]
        public void ThemeDictionaryHoldsTheStyleKeyedByChannelControl()
        {
            var assembly = typeof(SnrChannelViewModel).Assembly;
            byte[] baml = null;
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("ChannelControl.g.resources")))
                foreach (DictionaryEntry entry in reader)
                    if ((string)entry.Key == "themes/generic.baml")
                        using (var stream = new MemoryStream())
                        {
                            ((Stream)entry.Value).CopyTo(stream);
                            baml = stream.ToArray();
                        }
            Assert.NotNull(baml);

            byte[] name = Encoding.UTF8.GetBytes("ChannelControl.ChannelControl");
            int at = Enumerable.Range(0, baml.Length - name.Length).First(i => baml.Skip(i).Take(name.Length).SequenceEqual(name) && baml[i - 1] == name.Length);
            byte[] style = BitConverter.GetBytes((short)-620);
            byte[] key = { 0x27, baml[at - 5], baml[at - 4], 0, 0, 0, 0, 0, 0, 0, 0x03, style[0], style[1] };
            Assert.Contains(Enumerable.Range(0, baml.Length - key.Length), i => baml.Skip(i).Take(key.Length).SequenceEqual(key));
        }
    }
}
