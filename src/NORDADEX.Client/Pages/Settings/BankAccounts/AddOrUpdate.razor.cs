/*
 * Edits one bank account's details inside a MudBlazor dialog, building its form by hand with
 * RenderTreeBuilder instead of Razor markup. Each field writes straight into the bankDetails
 * parameter through its ValueChanged callback. DataAnnotationsValidator checks the model, and a
 * valid submit closes the dialog with that object as the Ok result, while Cancel dismisses it.
 * OnInitializedAsync runs after parameters arrive, so it can inspect bankDetails to lock the form
 * for the account named Cash and narrow the dialog before the first render.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Settings.BankAccounts;

[Authorize]
public class AddOrUpdate : ComponentBase
{
    private bool success;
    /// <summary>
    /// When true, this is passed as Disabled to the text fields and the Default switch.
    /// OnInitializedAsync sets it only when BankName is exactly "Cash"; the comparison is
    /// case-sensitive.
    /// </summary>
    private bool read = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<EditForm>(2);
            dialog.AddAttribute(3, "Model", bankDetails);
            // EditForm calls OnValidSubmit only after the DataAnnotationsValidator below reports
            // no errors on bankDetails; an invalid submit just shows the messages.
            dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // EditForm's ChildContent is a RenderFragment<EditContext>, hence the two-level
            // lambda. The context is received but not used; the ValidationMessage components find
            // their errors through the cascaded EditContext instead.
            dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(6);
                form.CloseComponent();
                form.OpenComponent<MudGrid>(7);
                form.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(9);
                    grid.AddAttribute(10, "xs", 12);
                    grid.AddAttribute(11, "sm", 12);
                    grid.AddAttribute(12, "md", 12);
                    // Method-group conversions: BuildFields and BuildButtons each write into this
                    // MudItem's builder with their own sequence numbers starting from 0.
                    grid.AddAttribute(13, "ChildContent", (RenderFragment)BuildFields);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(14);
                    grid.AddAttribute(15, "xs", 12);
                    grid.AddAttribute(16, "sm", 12);
                    grid.AddAttribute(17, "md", 12);
                    grid.AddAttribute(18, "Class", "d-flex justify-center mb-2");
                    grid.AddAttribute(19, "ChildContent", (RenderFragment)BuildButtons);
                    grid.CloseComponent();
                }));
                form.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildFields(RenderTreeBuilder fields)
    {
        // Keeps Id bound alongside the visible fields with no visible input; its ValueChanged
        // writes any change back to bankDetails.Id.
        fields.OpenComponent<MudHidden>(0);
        fields.AddAttribute(1, "T", "long");
        fields.AddAttribute(2, "Value", bankDetails.Id);
        fields.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, value => bankDetails.Id = value));
        fields.CloseComponent();

        // Each AddTextField call takes one outer sequence number and wraps its components in a
        // region, so the inner numbers 0–14 it uses can repeat across calls without clashing.
        AddTextField(fields, 4, "Account No", bankDetails.AccountNo, value => bankDetails.AccountNo = value, () => bankDetails.AccountNo);
        AddTextField(fields, 5, "Confirm Bank Account No", bankDetails.ConfirmBankAccountNo, value => bankDetails.ConfirmBankAccountNo = value, () => bankDetails.ConfirmBankAccountNo);
        AddTextField(fields, 6, "IFSCCode", bankDetails.IFSCCode, value => bankDetails.IFSCCode = value, () => bankDetails.IFSCCode);
        AddTextField(fields, 7, "Bank Name", bankDetails.BankName, value => bankDetails.BankName = value, () => bankDetails.BankName);
        AddTextField(fields, 8, "Branch Name", bankDetails.BranchName, value => bankDetails.BranchName = value, () => bankDetails.BranchName);
        AddTextField(fields, 9, "UPIID", bankDetails.UPIID, value => bankDetails.UPIID = value, () => bankDetails.UPIID);

        // The numeric field is built inline because AddTextField only handles strings. It follows
        // the same region layout: label at 0–2, field at 3–8, validation message at 9–11 and
        // spacer at 12.
        fields.OpenRegion(10);
        AddLabel(fields, 0, "Opening Balance");
        fields.OpenComponent<MudNumericField<decimal?>>(3);
        fields.AddAttribute(4, "Margin", Margin.Dense);
        fields.AddAttribute(5, "Variant", Variant.Outlined);
        fields.AddAttribute(6, "Adornment", Adornment.End);
        fields.AddAttribute(7, "Value", bankDetails.OpeningBalance);
        fields.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => bankDetails.OpeningBalance = value));
        fields.CloseComponent();
        AddValidationMessage(fields, 9, () => bankDetails.OpeningBalance);
        fields.OpenComponent<MudSpacer>(12);
        fields.CloseComponent();
        fields.CloseRegion();

        AddTextField(fields, 11, "UPI Number", bankDetails.UPINumber, value => bankDetails.UPINumber = value, () => bankDetails.UPINumber);
        // The trailing 3 makes AddTextField add Lines = 3, giving Notes a multi-line box; the
        // other calls leave lines at 0 and skip that attribute.
        AddTextField(fields, 12, "Notes", bankDetails.Notes, value => bankDetails.Notes = value, () => bankDetails.Notes, 3);

        fields.OpenRegion(13);
        AddLabel(fields, 0, "Default");
        fields.OpenComponent<MudSwitch<bool>>(3);
        fields.AddAttribute(4, "Color", Color.Success);
        fields.AddAttribute(5, "Disabled", read);
        fields.AddAttribute(6, "UncheckedColor", Color.Error);
        fields.AddAttribute(7, "Value", bankDetails.IsDefault);
        fields.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => bankDetails.IsDefault = value));
        fields.CloseComponent();
        fields.CloseRegion();
    }

    private void BuildButtons(RenderTreeBuilder buttons)
    {
        buttons.OpenComponent<MudButton>(0);
        buttons.AddAttribute(1, "Size", Size.Small);
        buttons.AddAttribute(2, "Variant", Variant.Filled);
        buttons.AddAttribute(3, "Color", Color.Secondary);
        buttons.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        // Cancel dismisses the dialog without running validation; only the Ok button goes through
        // the EditForm.
        buttons.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        buttons.CloseComponent();

        buttons.OpenComponent<MudButton>(6);
        buttons.AddAttribute(7, "Size", Size.Small);
        buttons.AddAttribute(8, "Variant", Variant.Filled);
        buttons.AddAttribute(9, "Color", Color.Primary);
        // ButtonType.Submit makes this button submit the enclosing EditForm, which triggers
        // validation and then OnValidSubmit; it has no OnClick of its own.
        buttons.AddAttribute(10, "ButtonType", ButtonType.Submit);
        buttons.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Ok")));
        buttons.CloseComponent();
    }

    /// <summary>
    /// Appends one labelled string input inside a region opened at the caller's sequence: label at
    /// 0–2, text field at 3–10, validation message at 11–13 and spacer at 14. The value is read
    /// once for rendering while setValue writes edits back, and validationFor names the same
    /// property so its errors appear beneath the field.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue, Expression<Func<string>> validationFor, int lines = 0)
    {
        builder.OpenRegion(sequence);
        AddLabel(builder, 0, label);
        builder.OpenComponent<MudTextField<string>>(3);
        builder.AddAttribute(4, "Margin", Margin.Dense);
        builder.AddAttribute(5, "Variant", Variant.Outlined);
        builder.AddAttribute(6, "Adornment", Adornment.End);
        builder.AddAttribute(7, "Disabled", read);
        // Lines is added only when asked for; otherwise sequence 8 simply goes unused, which
        // Blazor allows as long as the numbers still increase.
        if (lines > 0)
        {
            builder.AddAttribute(8, "Lines", lines);
        }
        builder.AddAttribute(9, "Value", value);
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        AddValidationMessage(builder, 11, validationFor);
        builder.OpenComponent<MudSpacer>(14);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenComponent<MudText>(sequence);
        // Uses three consecutive sequence numbers starting at sequence, so callers must leave that
        // gap before their next item.
        builder.AddAttribute(sequence + 1, "Typo", Typo.body2);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence+2. The For expression must point at a property of the form's
    /// model, because ValidationMessage looks up messages for that field in the cascaded
    /// EditContext.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<ValidationMessage<TValue>>(sequence);
        builder.AddAttribute(sequence + 1, "For", field);
        builder.AddAttribute(sequence + 2, "style", "color:red");
        builder.CloseComponent();
    }

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }
    private void Cancel() => MudDialog.Cancel();
    /// <summary>
    /// By the time this runs, every field callback has already updated bankDetails, so the dialog
    /// result carries the edited values directly.
    /// </summary>
    private void OnValidSubmit(EditContext context)
    {
        success = true;

        StateHasChanged();
        MudDialog.Close(DialogResult.Ok(bankDetails));
    }
    protected override async Task OnInitializedAsync()
    {
        if (bankDetails.BankName == "Cash")
        {
            read = true;
        }
        // MudDialog is a cascading parameter, so it is already set here; SetOptions caps the
        // dialog width at MaxWidth.Small.
        MudDialog.SetOptions(new DialogOptions() { MaxWidth = MaxWidth.Small });
    }

    [Inject] private HttpClientBase httpClient { get; set; }
    [Parameter] public BankDetails bankDetails { get; set; } = new();
}
