using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RaldaVia.Communication;
using Xunit;

namespace InfoPanel.Tests
{
    public class DataObjectTests
    {
        [Fact]
        public void SerializeThenDeserializeKeepsAttrsChildAndList()
        {
            var date = new DateTime(2026, 12, 13, 12, 0, 0);
            var guid = Guid.NewGuid();
            DataObject obj = DataObject.GetNewInstance("Root");
            obj.SetString("Text", "Привет");
            obj.SetInt("Count", 7);
            obj.SetDateTime("Date", date);
            obj.SetGuid("Id", guid);
            // Compress is stored as an entry of its own; LookupsAndRemove shows this through its
            // Count of 4. It therefore survives Xml like any value.
            obj.Compress = true;
            // SetDataObject returns the new child, so its values can be set inline.
            obj.SetDataObject("Child").SetString("Inner", "x");
            DataObjectList list = obj.SetList("Items");
            // Two items may share the name "Item" in a list, unlike two values or lists of one
            // name in an object, which InvalidXmlIsRefused shows are refused.
            list.Add("Item").SetInt("Index", 0);
            list.Add("Item").SetInt("Index", 1);

            // Only the Xml text crosses over, as between panel and server, so every check below
            // tests what survives serialization.
            DataObject back = DataObject.Deserialize(obj.Xml);

            Assert.Equal("Root", back.Name);
            Assert.Equal("Привет", back.GetString("Text"));
            Assert.Equal(7, back.GetInt("Count"));
            // DateTime equality compares ticks and ignores Kind, so a change of Kind in the trip
            // would not fail this check.
            Assert.Equal(date, back.GetDateTime("Date"));
            Assert.Equal(guid, back.GetGuid("Id"));
            Assert.True(back.Compress);
            Assert.Equal("x", back.GetDataObject("Child").GetString("Inner"));
            // The list keeps its items' order: index 0, then 1.
            Assert.Equal(new[] { 0, 1 }, back.GetList("Items").Select(i => i.GetInt("Index")));
            // Equal counts show that no entry, Compress included, was added or lost.
            Assert.Equal(obj.Count, back.Count);
        }

        [Fact]
        public void InvalidXmlIsRefused()
        {
            // An element other than the known ones inside data fails validation.
            Assert.Throws<DataObjectValidatingException>(() => DataObject.Deserialize("<data name='a'><bad/></data>"));
            // A data element without a name attribute is refused.
            Assert.Throws<DataObjectValidatingException>(() => DataObject.Deserialize("<data><attr name='a'>1</attr></data>"));
            // Duplicate value or list names within one object raise ArgumentException, as a
            // dictionary Add of an existing key does, not the validating exception.
            Assert.Throws<ArgumentException>(() => DataObject.Deserialize("<data name='a'><attr name='x'>1</attr><attr name='x'>2</attr></data>"));
            Assert.Throws<ArgumentException>(() => DataObject.Deserialize("<data name='a'><list name='l'/><list name='l'/></data>"));
            // The XML reader throws XmlException for a DTD by default, so entity declarations
            // never reach DataObject's own checks.
            Assert.Throws<XmlException>(() => DataObject.Deserialize("<!DOCTYPE data [<!ENTITY e 'x'>]><data name='a'/>"));

            DataObject obj = DataObject.GetNewInstance("Root");
            // A refused child leaves its parent untouched; the Count of 0 shows that nothing was
            // stored from the partly read XML.
            Assert.Throws<DataObjectValidatingException>(() => obj.SetDataObjectFromXml("<data name='a'><bad/></data>"));
            Assert.Equal(0, obj.Count);
        }

        [Fact]
        public void SetDataObjectFromXmlStoresUnderItsOwnName()
        {
            DataObject obj = DataObject.GetNewInstance("Root");
            // Values come from either a value attribute or the element text, and the child is
            // stored under the name written in its XML.
            obj.SetDataObjectFromXml("<data name='Child'><attr name='a' value='1'/><attr name='b'>2</attr></data>");

            DataObject child = obj.GetDataObject("Child");
            Assert.Equal("1", child.GetString("a"));
            // GetInt parses the text "2", which came from element content.
            Assert.Equal(2, child.GetInt("b"));
        }

        [Fact]
        public void TypedGettersReportMissingWrongTypeAndUnparsable()
        {
            DataObject obj = DataObject.GetNewInstance("Root");
            obj.SetString("Text", "abc");
            // A null string is still stored as an entry, so the key counts as present.
            obj.SetString("Null", null);
            obj.SetList("List");
            obj.SetDataObject("Child");

            // A missing key throws KeyNotFoundException from every getter and from the indexer
            // alike.
            Assert.Throws<KeyNotFoundException>(() => obj.GetString("Missing"));
            Assert.Throws<KeyNotFoundException>(() => obj.GetInt("Missing"));
            Assert.Throws<KeyNotFoundException>(() => obj.GetDateTime("Missing"));
            Assert.Throws<KeyNotFoundException>(() => obj.GetGuid("Missing"));
            Assert.Throws<KeyNotFoundException>(() => obj.GetList("Missing"));
            Assert.Throws<KeyNotFoundException>(() => obj.GetDataObject("Missing"));
            Assert.Throws<KeyNotFoundException>(() => obj["Missing"]);
            // An empty key is refused with ArgumentNullException rather than treated as missing.
            Assert.Throws<ArgumentNullException>(() => obj.GetString(string.Empty));

            // FormatException covers both text that fails to parse and an entry of the wrong kind,
            // such as a list read as a string.
            Assert.Throws<FormatException>(() => obj.GetInt("Text"));
            Assert.Throws<FormatException>(() => obj.GetDateTime("Text"));
            Assert.Throws<FormatException>(() => obj.GetGuid("Text"));
            Assert.Throws<FormatException>(() => obj.GetString("List"));
            Assert.Throws<FormatException>(() => obj.GetList("Text"));
            Assert.Throws<FormatException>(() => obj.GetDataObject("Text"));
            // A stored null does not parse as an int either.
            Assert.Throws<FormatException>(() => obj.GetInt("Null"));
            // TryGetList does not soften a wrong kind: a string under the key gives
            // InvalidCastException, whereas GetList gives FormatException.
            Assert.Throws<InvalidCastException>(() => obj.TryGetList("Text", out DataObjectList _));

            // With true as the second argument, a missing string becomes an empty string and a
            // missing object becomes null; a stored null string stays null.
            Assert.Equal(string.Empty, obj.GetString("Missing", true));
            Assert.Null(obj.GetString("Null", true));
            Assert.Null(obj.GetDataObject("Missing", true));
            Assert.NotNull(obj.GetDataObject("Child", true));
        }

        [Fact]
        public void LookupsAndRemove()
        {
            DataObject obj = DataObject.GetNewInstance("Root");
            obj.SetString("Text", "abc");
            obj.SetString("Empty", string.Empty);
            obj.SetList("List");

            // TryGetValue hands back the stored object itself.
            Assert.True(obj.TryGetValue("Text", out object value));
            Assert.Equal("abc", value);
            Assert.False(obj.TryGetValue("Missing", out value));
            // TryGetList yields the same list instance the indexer returns, and it sets its out
            // value to null when the key is missing.
            Assert.True(obj.TryGetList("List", out DataObjectList list));
            Assert.Same(list, obj["List"]);
            Assert.False(obj.TryGetList("Missing", out list));
            Assert.Null(list);

            Assert.True(obj.Contains("Text"));
            Assert.True(obj.HasAttr("Text"));
            // HasAttr answers false for an empty name where Contains throws, so only HasAttr
            // accepts an empty name.
            Assert.False(obj.HasAttr(string.Empty));
            Assert.Throws<ArgumentNullException>(() => obj.Contains(string.Empty));
            Assert.False(obj.IsNullOrEmpty("Text"));
            // IsNullOrEmpty is true both for an empty value and for a missing key.
            Assert.True(obj.IsNullOrEmpty("Empty"));
            Assert.True(obj.IsNullOrEmpty("Missing"));

            // Compress reads false before it is set; setting it to false still adds an entry,
            // giving a Count of 4: Text, Empty, List and Compress.
            Assert.False(obj.Compress);
            obj.Compress = false;
            Assert.False(obj.Compress);
            Assert.Equal(4, obj.Count);

            // Enumeration follows insertion order, as the first three keys show.
            Assert.Equal(new[] { "Text", "Empty", "List" }, obj.Take(3).Select(f => f.Key));
            // Remove reports whether the key was there, so a second call returns false.
            Assert.True(obj.Remove("Text"));
            Assert.False(obj.Remove("Text"));
            Assert.False(obj.Contains("Text"));
        }

        [Fact]
        public void DataObjectListAddsRemovesAndCopies()
        {
            var list = new DataObjectList("Items");
            // An empty item name is refused like an empty key.
            Assert.Throws<ArgumentNullException>(() => list.Add(string.Empty));
            list.Add("A").SetString("v", "1");
            // AddFromXml names the item from its XML; a refused item is not added, as the Count of
            // 2 below shows.
            list.AddFromXml("<data name='B'><attr name='v'>2</attr></data>");
            Assert.Throws<DataObjectValidatingException>(() => list.AddFromXml("<data name='C'><bad/></data>"));

            Assert.Equal(2, list.Count);
            Assert.Equal("B", list[1].Name);
            Assert.Equal(new[] { "1", "2" }, list.Select(i => i.GetString("v")));
            var array = new DataObject[3];
            // CopyTo starts at the given index and copies references, so array[1] is the list's
            // first item itself.
            list.CopyTo(array, 1);
            Assert.Same(list[0], array[1]);

            // RemoveAt shifts later items down, so index 1 is then past the end and throws.
            list.RemoveAt(0);
            Assert.Equal("B", list[0].Name);
            Assert.Throws<ArgumentOutOfRangeException>(() => list[1]);
        }
    }
}
