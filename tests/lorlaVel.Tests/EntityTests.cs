/*
 * Exercises the lorlaVel entity library. ExpandableEntity subclasses expose declared properties
 * and case-insensitive custom fields through one indexer, and the tests cover copying, cloning and
 * JSON round trips through both Newtonsoft.Json and System.Text.Json. Further tests cover Weight
 * arithmetic and unit conversion, TypedNameValuePair serialization, list and enumerable extension
 * methods, and the protobuf descriptor and ExpandableEntityBase message. Product and Parcel are
 * the test entities, and Unreadable has a getter that always throws.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using lorlaVel;
using lorlaVel.Entities;
using lorlaVel.Utilities;
using Xunit;

namespace lorlaVel.Tests;

/// <summary>
/// Test entity with two declared properties; any other name set through the indexer becomes a
/// custom field.
/// </summary>
public class Product : ExpandableEntity
{
    public string Name { get; set; }
    public int Quantity { get; set; }
}

/// <summary>
/// Test entity for enum conversion and serialization edge cases: Secret carries JsonIgnore, and
/// Broken holds an object whose only property throws when read.
/// </summary>
public class Parcel : ExpandableEntity
{
    public WeightUnit Unit { get; set; }
    public List<WeightUnit> Units { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public string Secret { get; set; }
    public Unreadable Broken { get; set; }
}

public class Unreadable
{
    public int Value => throw new InvalidOperationException("unreadable");
}

public class EntityTests
{
    /// <summary>
    /// Each call gives a fresh product with the custom fields Color and Origin, added in that
    /// order, which the later order check relies on.
    /// </summary>
    private static Product NewProduct()
    {
        var product = new Product { Name = "Tea", Quantity = 3 };
        product.AddCustomField("Color", "green");
        product.AddCustomField("Origin", "China");
        return product;
    }

    [Fact]
    public void ExpandableEntity_IndexerPrefersDeclaredPropertiesAndConverts()
    {
        var product = NewProduct();
        // "quantity" matches the declared Quantity ignoring case, so the string "7" is converted
        // to the int 7. "Size" matches nothing declared, so it becomes a custom field that can be
        // read back as "size".
        product["quantity"] = "7";
        product["Size"] = 2;

        Assert.Equal(7, product.Quantity);
        Assert.Equal(2, product.CustomFields["size"]);
        Assert.True(product.IsStandardProperty("Name"));
        // CustomFields itself does not count as a standard property.
        Assert.False(product.IsStandardProperty("CustomFields"));
        Assert.True(product.TryGetProperty("color", out var color));
        Assert.Equal("green", color);
        // Declared properties come first in declaration order, then custom fields in insertion
        // order.
        Assert.Equal(new[] { "Name", "Quantity", "Color", "Origin", "Size" }, product.GetProperties(true).Select(p => p.Key));

        product.RemoveCustomField("Size");
        // Two custom fields remain, Color and Origin.
        Assert.Equal(2, product.CustomFieldList.Count);

        var copy = new Product();
        copy.LoadFrom(product);
        Assert.Equal("Tea", copy.Name);
        Assert.Equal("China", copy["Origin"]);

        // The clone's custom fields are separate from the original's: clearing them leaves the
        // original with two.
        var clone = (Product)product.Clone();
        clone.ClearCustomFields();
        Assert.Equal(2, product.CustomFields.Count);
        Assert.Equal("Tea", clone.GetPropertyDescriptor("Name").GetValue(clone));

        var values = new Product();
        // LoadValueProperties copies declared values such as Quantity 7, and MergeCustomFieldsFrom
        // copies the custom fields.
        values.LoadValueProperties(product);
        values.MergeCustomFieldsFrom(product);
        Assert.Equal(7, values.Quantity);
        Assert.Equal("green", values["Color"]);

        // A string that cannot convert to the declared int throws ArgumentException instead of
        // becoming a custom field.
        Assert.Throws<ArgumentException>(() => product["Quantity"] = "many");
    }

    [Fact]
    public void ExpandableEntity_RoundTripsThroughNewtonsoftJson()
    {
        // Custom fields survive a Newtonsoft round trip; the values read back are compared as
        // strings.
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(NewProduct());
        var read = Newtonsoft.Json.JsonConvert.DeserializeObject<Product>(json);

        Assert.Equal("Tea", read.Name);
        Assert.Equal(3, read.Quantity);
        Assert.Equal("green", read["Color"]?.ToString());
        Assert.Equal("China", read["Origin"]?.ToString());
    }

    [Fact]
    public void ExpandableEntity_SetsEnumsFromNames()
    {
        var parcel = new Parcel();
        // Enum properties accept names ignoring case, from a JValue or, for a list property, from
        // a string array.
        parcel["unit"] = new Newtonsoft.Json.Linq.JValue("kilograms");
        parcel["Units"] = new[] { "Pounds", "Kilograms" };

        Assert.Equal(WeightUnit.Kilograms, parcel.Unit);
        Assert.Equal(new[] { WeightUnit.Pounds, WeightUnit.Kilograms }, parcel.Units);
    }

    [Fact]
    public void ExpandableEntity_NewtonsoftJsonSkipsIgnoredAndFailingValues()
    {
        // Secret is set neither on the declared property nor kept as a custom field.
        var read = Newtonsoft.Json.JsonConvert.DeserializeObject<Parcel>("{\"Secret\":\"s3\",\"Unit\":\"Pounds\"}");
        Assert.Null(read.Secret);
        Assert.False(read.CustomFields.ContainsKey("Secret"));

        var parcel = new Parcel { Broken = new Unreadable() };
        parcel.AddCustomField("Faulty", new Unreadable());
        parcel.AddCustomField("Color", "green");
        // Custom fields are written as top-level JSON properties. Values that fail to serialize
        // are left out, whether declared (Broken) or custom (Faulty), while the rest is still
        // written.
        var json = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(parcel));

        Assert.Equal("green", (string)json["Color"]);
        Assert.Null(json["Broken"]);
        Assert.Null(json["Faulty"]);
    }

    [Fact]
    public void ExpandableEntity_RoundTripsThroughSystemTextJson()
    {
        // The converter registered in the options handles the entity in both directions, custom
        // fields included.
        var options = new System.Text.Json.JsonSerializerOptions { Converters = { new ExpandableEntitySystemTextJsonConverter() } };
        var json = System.Text.Json.JsonSerializer.Serialize(NewProduct(), options);
        var read = System.Text.Json.JsonSerializer.Deserialize<Product>(json, options);

        Assert.Equal("Tea", read.Name);
        Assert.Equal(3, read.Quantity);
        Assert.Equal("green", read["Color"]?.ToString());
        Assert.Equal("China", read["Origin"]?.ToString());
    }

    [Fact]
    public void ExpandableEntity_ItemIsAnOrdinaryCustomField()
    {
        // A custom field named item behaves like any other: lookup ignores case, and the field
        // survives LoadFrom and both JSON round trips.
        var product = NewProduct();
        product["item"] = "crate";
        Assert.True(product.TryGetProperty("ITEM", out var item));
        Assert.Equal("crate", item);
        var copy = new Product();
        copy.LoadFrom(product);
        Assert.Equal("crate", copy["Item"]);

        var newtonsoft = Newtonsoft.Json.JsonConvert.DeserializeObject<Product>(Newtonsoft.Json.JsonConvert.SerializeObject(product));
        Assert.Equal("crate", newtonsoft["item"]?.ToString());
        var options = new System.Text.Json.JsonSerializerOptions { Converters = { new ExpandableEntitySystemTextJsonConverter() } };
        var systemText = System.Text.Json.JsonSerializer.Deserialize<Product>(System.Text.Json.JsonSerializer.Serialize(product, options), options);
        Assert.Equal("crate", systemText["item"]?.ToString());
    }

    [Fact]
    public void Weight_AddsConvertsAndCompares()
    {
        // The test expects 2.2046 pounds to convert to exactly 1 kilogram, so the sum is 2
        // kilograms, kept in the left operand's unit. The one-argument Weight(2.2046m) must equal
        // 1 kilogram, 2 kilograms in pounds is 4.4092, and 3 times 0.5 gives 1.5.
        var sum = new Weight(1m, WeightUnit.Kilograms) + new Weight(2.2046m, WeightUnit.Pounds);

        Assert.Equal(WeightUnit.Kilograms, sum.Unit);
        Assert.Equal(2m, sum.Value);
        Assert.Equal(new Weight(1m, WeightUnit.Kilograms), new Weight(2.2046m));
        Assert.Equal(4.4092m, sum.AsPounds().Value);
        Assert.Equal(1.5m, (new Weight(3m) * 0.5m).Value);
        // Converting to NotSpecified throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => new Weight(1m).As(WeightUnit.NotSpecified));
    }

    [Fact]
    public void TypedNameValuePair_RoundTripsThroughNewtonsoftJson()
    {
        // Label reads back the name passed first to the constructor.
        var pair = new TypedNameValuePair<List<int>>("numbers", new List<int> { 1, 2 });
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(pair);
        var read = Newtonsoft.Json.JsonConvert.DeserializeObject<TypedNameValuePair<List<int>>>(json);

        Assert.Equal("numbers", read.Label);
        Assert.Equal(new[] { 1, 2 }, read.Value);
    }

    [Fact]
    public void TypedNameValuePair_KeepsValueTypesThroughNewtonsoftJson()
    {
        // Reading back must restore an int and a decimal rather than a long or a double.
        var count = Newtonsoft.Json.JsonConvert.SerializeObject(new TypedNameValuePair<int>("count", 42));
        var price = Newtonsoft.Json.JsonConvert.SerializeObject(new TypedNameValuePair<decimal>("price", 9.5m));

        Assert.Equal(42, Newtonsoft.Json.JsonConvert.DeserializeObject<TypedNameValuePair<int>>(count).Value);
        Assert.Equal(9.5m, Newtonsoft.Json.JsonConvert.DeserializeObject<TypedNameValuePair<decimal>>(price).Value);
    }

    [Fact]
    public void CollectionExtensions_WorkAndGuardArguments()
    {
        var list = new List<int> { 1, 2 };
        // AddMissing appends only values not already present and adds the repeated 3 once, giving
        // 1, 2, 3.
        list.AddMissing(new[] { 2, 3, 3 });
        Assert.Equal(new[] { 1, 2, 3 }, list);
        Assert.Equal(2, list.IndexOf(i => i == 3));
        // TruncateAt(1) keeps only the first element, and a negative index empties the list.
        list.TruncateAt(1);
        Assert.Equal(new[] { 1 }, list);
        list.TruncateAt(-1);
        Assert.Empty(list);

        // SplitList returns matches first and non-matches second, each in source order.
        var (selected, other) = new[] { 1, 2, 3, 4 }.SplitList(i => i % 2 == 0);
        Assert.Equal(new[] { 2, 4 }, selected);
        Assert.Equal(new[] { 1, 3 }, other);
        Assert.Equal(new[] { 1, 2 }, new[] { 1, 2, 3 }.TakeMaxCount(2));
        Assert.Null(new[] { 1, 2 }.FirstOrNull(i => i > 5));
        // FirstOrNull returns null when nothing matches but returns a found 0 as 0, so a match
        // equal to the default value is still told apart.
        Assert.Equal(0, new[] { 0, 1 }.FirstOrNull(i => i == 0));
        // Resolve rejects a null source with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => ((IEnumerable<int>)null).Resolve(i => i));
    }

    [Fact]
    public void Protobuf_DescriptorLoadsAndEntityBaseRoundTrips()
    {
        var descriptor = LorlaVelTypesReflection.Descriptor;
        // The descriptor declares six enum types, UserType is the fifth, and ExpandableEntityBase
        // is its first message type.
        Assert.Equal(6, descriptor.EnumTypes.Count);
        Assert.Equal(nameof(UserType), descriptor.EnumTypes[4].Name);

        var entity = new ExpandableEntityBase();
        // Custom fields are a map of protobuf Value, so strings and numbers are wrapped with
        // Value.ForString and Value.ForNumber.
        entity.CustomFields["color"] = Value.ForString("green");
        entity.CustomFields["size"] = Value.ForNumber(2);

        // Serializing to bytes and parsing them back yields a message equal to the original.
        var read = ExpandableEntityBase.Parser.ParseFrom(entity.ToByteArray());

        Assert.Equal(entity, read);
        Assert.Equal("green", read.CustomFields["color"].StringValue);
        Assert.Same(descriptor.MessageTypes[0], ExpandableEntityBase.Descriptor);
    }
}
