// The type-inference helpers the Razor compiler writes beside a .razor view: Items.Create's view,
// written out in C#, calls them for the components whose type argument is inferred.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace __Blazor.NORDADEX.Client.Pages.Masters.Items.Create
{
    /// <summary>
    /// Each helper opens one MudBlazor component on the given builder, adds its attributes in a
    /// fixed order and closes it, so every attribute frame belongs to that component. The caller
    /// passes seq for the component and an s-number before each value, so the sequence numbers the
    /// renderer diffs by stay under the caller's control. Because the methods are generic, the C#
    /// compiler infers T from the typed arguments. For example, a decimal value with an
    /// Expression&lt;Func&lt;decimal&gt;&gt; and an EventCallback&lt;decimal&gt; yields
    /// MudNumericField&lt;decimal&gt;.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// For, Value and ValueChanged all use the same T, so the bound expression, the current
        /// value and the change callback must agree on one type or inference fails at the call.
        /// Label, Variant, Margin, Adornment, Immediate and Class are passed straight through, and
        /// nothing here checks or changes them.
        /// </summary>
        public static void CreateMudTextField_0<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Expression<Func<T>> @for, int s2, Variant variant, int s3, Margin margin, int s4, Adornment adornment, int s5, bool immediate, int s6, string @class, int s7, T value, int s8, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudTextField<T>>(seq);
            builder.AddAttribute(s0, "Label", label);
            builder.AddAttribute(s1, "For", @for);
            builder.AddAttribute(s2, "Variant", variant);
            builder.AddAttribute(s3, "Margin", margin);
            builder.AddAttribute(s4, "Adornment", adornment);
            builder.AddAttribute(s5, "Immediate", immediate);
            builder.AddAttribute(s6, "Class", @class);
            builder.AddAttribute(s7, "Value", value);
            builder.AddAttribute(s8, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// This entry point and the next have the same signature and both forward to SelectItem.
        /// Each call site infers its own T, so one can build MudSelectItem&lt;int&gt; while the
        /// other builds MudSelectItem&lt;string&gt;.
        /// </summary>
        public static void CreateMudSelectItem_1<T>(RenderTreeBuilder builder, int seq, int s0, T value, int s1, RenderFragment childContent) => SelectItem(builder, seq, s0, value, s1, childContent);

        public static void CreateMudSelectItem_2<T>(RenderTreeBuilder builder, int seq, int s0, T value, int s1, RenderFragment childContent) => SelectItem(builder, seq, s0, value, s1, childContent);

        /// <summary>
        /// Builds a MudSelectItem&lt;T&gt; whose Value is the option's value and whose ChildContent
        /// is what the option shows. The component is opened and closed within this call, so no
        /// other frames end up inside it.
        /// </summary>
        private static void SelectItem<T>(RenderTreeBuilder builder, int seq, int s0, T value, int s1, RenderFragment childContent)
        {
            builder.OpenComponent<MudSelectItem<T>>(seq);
            builder.AddAttribute(s0, "Value", value);
            builder.AddAttribute(s1, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// T is inferred from the element type of items. RowTemplate is a RenderFragment&lt;T&gt;,
        /// so the row template receives each item typed as T, while HeaderContent is a plain
        /// fragment with no item. Hover, Breakpoint, Dense and Elevation reach the table unchanged.
        /// </summary>
        public static void CreateMudTable_3<T>(RenderTreeBuilder builder, int seq, int s0, string @class, int s1, IEnumerable<T> items, int s2, bool hover, int s3, Breakpoint breakpoint, int s4, bool dense, int s5, int elevation, int s6, RenderFragment headerContent, int s7, RenderFragment<T> rowTemplate)
        {
            builder.OpenComponent<MudTable<T>>(seq);
            builder.AddAttribute(s0, "Class", @class);
            builder.AddAttribute(s1, "Items", items);
            builder.AddAttribute(s2, "Hover", hover);
            builder.AddAttribute(s3, "Breakpoint", breakpoint);
            builder.AddAttribute(s4, "Dense", dense);
            builder.AddAttribute(s5, "Elevation", elevation);
            builder.AddAttribute(s6, "HeaderContent", headerContent);
            builder.AddAttribute(s7, "RowTemplate", rowTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// A shorter text field than CreateMudTextField_0. Only Variant, Margin, For, Value and
        /// ValueChanged are set, so Label, Adornment, Immediate and Class keep whatever the
        /// component uses when they are not given.
        /// </summary>
        public static void CreateMudTextField_4<T>(RenderTreeBuilder builder, int seq, int s0, Variant variant, int s1, Margin margin, int s2, Expression<Func<T>> @for, int s3, T value, int s4, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudTextField<T>>(seq);
            builder.AddAttribute(s0, "Variant", variant);
            builder.AddAttribute(s1, "Margin", margin);
            builder.AddAttribute(s2, "For", @for);
            builder.AddAttribute(s3, "Value", value);
            builder.AddAttribute(s4, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// validation is typed object, so whatever validator the view passes reaches the Validation
        /// attribute unchanged and takes no part in inferring T. T comes from For, Value and
        /// ValueChanged only.
        /// </summary>
        public static void CreateMudNumericField_5<T>(RenderTreeBuilder builder, int seq, int s0, Variant variant, int s1, Margin margin, int s2, object validation, int s3, Expression<Func<T>> @for, int s4, T value, int s5, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudNumericField<T>>(seq);
            builder.AddAttribute(s0, "Variant", variant);
            builder.AddAttribute(s1, "Margin", margin);
            builder.AddAttribute(s2, "Validation", validation);
            builder.AddAttribute(s3, "For", @for);
            builder.AddAttribute(s4, "Value", value);
            builder.AddAttribute(s5, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// This wrapper and the four after it take identical parameters and forward them in the
        /// same order to NumericField. All five build the same attribute set and differ only in the
        /// T each call site infers.
        /// </summary>
        public static void CreateMudNumericField_6<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Variant variant, int s2, string @class, int s3, Adornment adornment, int s4, Margin margin, int s5, string adornmentIcon, int s6, Expression<Func<T>> @for, int s7, bool immediate, int s8, T value, int s9, EventCallback<T> valueChanged)
            => NumericField(builder, seq, s0, label, s1, variant, s2, @class, s3, adornment, s4, margin, s5, adornmentIcon, s6, @for, s7, immediate, s8, value, s9, valueChanged);

        public static void CreateMudNumericField_7<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Variant variant, int s2, string @class, int s3, Adornment adornment, int s4, Margin margin, int s5, string adornmentIcon, int s6, Expression<Func<T>> @for, int s7, bool immediate, int s8, T value, int s9, EventCallback<T> valueChanged)
            => NumericField(builder, seq, s0, label, s1, variant, s2, @class, s3, adornment, s4, margin, s5, adornmentIcon, s6, @for, s7, immediate, s8, value, s9, valueChanged);

        public static void CreateMudNumericField_8<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Variant variant, int s2, string @class, int s3, Adornment adornment, int s4, Margin margin, int s5, string adornmentIcon, int s6, Expression<Func<T>> @for, int s7, bool immediate, int s8, T value, int s9, EventCallback<T> valueChanged)
            => NumericField(builder, seq, s0, label, s1, variant, s2, @class, s3, adornment, s4, margin, s5, adornmentIcon, s6, @for, s7, immediate, s8, value, s9, valueChanged);

        public static void CreateMudNumericField_9<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Variant variant, int s2, string @class, int s3, Adornment adornment, int s4, Margin margin, int s5, string adornmentIcon, int s6, Expression<Func<T>> @for, int s7, bool immediate, int s8, T value, int s9, EventCallback<T> valueChanged)
            => NumericField(builder, seq, s0, label, s1, variant, s2, @class, s3, adornment, s4, margin, s5, adornmentIcon, s6, @for, s7, immediate, s8, value, s9, valueChanged);

        public static void CreateMudNumericField_10<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Variant variant, int s2, string @class, int s3, Adornment adornment, int s4, Margin margin, int s5, string adornmentIcon, int s6, Expression<Func<T>> @for, int s7, bool immediate, int s8, T value, int s9, EventCallback<T> valueChanged)
            => NumericField(builder, seq, s0, label, s1, variant, s2, @class, s3, adornment, s4, margin, s5, adornmentIcon, s6, @for, s7, immediate, s8, value, s9, valueChanged);

        /// <summary>
        /// Opens MudNumericField&lt;T&gt;, adds ten attributes, each under the sequence number
        /// passed just before its value, and closes the component. Every value arrives paired with
        /// its own number, so one shared body serves all five call sites.
        /// </summary>
        private static void NumericField<T>(RenderTreeBuilder builder, int seq, int s0, string label, int s1, Variant variant, int s2, string @class, int s3, Adornment adornment, int s4, Margin margin, int s5, string adornmentIcon, int s6, Expression<Func<T>> @for, int s7, bool immediate, int s8, T value, int s9, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudNumericField<T>>(seq);
            builder.AddAttribute(s0, "Label", label);
            builder.AddAttribute(s1, "Variant", variant);
            builder.AddAttribute(s2, "Class", @class);
            builder.AddAttribute(s3, "Adornment", adornment);
            builder.AddAttribute(s4, "Margin", margin);
            builder.AddAttribute(s5, "AdornmentIcon", adornmentIcon);
            builder.AddAttribute(s6, "For", @for);
            builder.AddAttribute(s7, "Immediate", immediate);
            builder.AddAttribute(s8, "Value", value);
            builder.AddAttribute(s9, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }
    }
}
