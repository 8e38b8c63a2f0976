/*
 * Renders a MudBlazor dialog for adding or editing one customer record, building the whole UI in
 * code with RenderTreeBuilder. BuildRenderTree nests the dialog, an EditForm bound to
 * customerDetailsDto, a grid, the field stack and the buttons, each level handed down as a
 * RenderFragment. The AddSwitch, AddTextField, AddSelectItem and AddImageInput helpers wrap their
 * output in a region so their inner sequence numbers can restart at zero. Field callbacks write
 * straight into customerDetailsDto as the user types, while picked photos are held in separate
 * fields and copied onto the DTO only on a valid submit, which closes the dialog with the DTO as
 * its result. For an existing record (id above zero), OnInitializedAsync asks the server whether
 * the account type may change and loads the stored photos.
 */
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.Customers
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        #region Parameters
        /// <summary>
        /// Supplied by the hosting dialog; the null-conditional calls in Cancel and OnValidSubmit
        /// do nothing when it is absent.
        /// </summary>
        [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }
        [Inject]
        HttpClientBase httpClient { get; set; }
        /// <summary>
        /// Defaults to an empty DTO for the add case; the caller passes a record to edit, and every
        /// field's ValueChanged writes into this same instance rather than into a copy.
        /// </summary>
        [Parameter] public CustomerDetailsDto? customerDetailsDto { get; set; } = new CustomerDetailsDto();
        /// <summary>
        /// Its flags decide whether the Account Type select and the Project Cost field are rendered
        /// at all.
        /// </summary>
        [Parameter] public SettingsViewModel? settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Only its emptiness is read: when it holds any entry, the Project Cost field is disabled.
        /// </summary>
        private List<CustomerDetailsDto>? _items = new List<CustomerDetailsDto>();
        private bool success;

        /// <summary>
        /// Set from the server response in OnInitializedAsync for existing records and bound to the
        /// Account Type select's Disabled attribute; it stays false for new records.
        /// </summary>
        private bool accountTypeDisable;

        /// <summary>
        /// Holds the customer photo shown in the preview and copied to the DTO on submit, either
        /// loaded from the DTO when editing or replaced by OnChange.
        /// </summary>
        private ImageFile? customerImage { get; set; }
        /// <summary>
        /// Same role as customerImage for the second upload, filled by OnChangeAadhar or from the
        /// DTO's AadharPhoto.
        /// </summary>
        private ImageFile? aadharImage { get; set; }

        private String message = "InputFile";
        #endregion

        #region BuildRenderTree
        /// <summary>
        /// Sequence numbers are fixed per call site, not computed, so the renderer's diff can match
        /// the same frames from one render to the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildDialogContent);
            builder.CloseComponent();
        }

        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", customerDetailsDto);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is ignored; every render returns the same BuildFormContent
            // fragment.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // Must sit inside the EditForm so the model's data annotations are checked;
            // OnValidSubmit fires only when that check passes, and the ValidationMessage
            // components read its results.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildGridContent);
            builder.CloseComponent();
        }

        private void BuildGridContent(RenderTreeBuilder builder)
        {
            // Two full-width items stacked vertically: the input fields first, then the centred
            // button row.
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 12);
            builder.AddAttribute(3, "md", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildFieldsStack);
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(5);
            builder.AddAttribute(6, "xs", 12);
            builder.AddAttribute(7, "sm", 12);
            builder.AddAttribute(8, "md", 12);
            builder.AddAttribute(9, "Class", "d-flex justify-center mb-2");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        private void BuildFieldsStack(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Spacing", 0);
            builder.AddAttribute(2, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.CloseComponent();

            // Bases are spaced (10, 20, 30, 50…, 100) and each helper opens a region at its base,
            // so the helper's own numbering from zero never collides with a sibling's.
            AddSwitch(builder, 10, "All Branch", customerDetailsDto.IsAllBranch, value => customerDetailsDto.IsAllBranch = value);

            AddTextField(builder, 20, "BookPageNo", customerDetailsDto.BookPageNo, value => customerDetailsDto.BookPageNo = value, () => customerDetailsDto.BookPageNo);

            // When the setting hides this select, CustomerType keeps whatever value the DTO
            // already carried.
            if (settingsViewModel.CustomerTypeDDVisible)
            {
                builder.OpenComponent<MudSelect<string>>(30);
                builder.AddAttribute(31, "Disabled", accountTypeDisable);
                builder.AddAttribute(32, "Margin", Margin.Dense);
                builder.AddAttribute(33, "Label", "Account Type");
                builder.AddAttribute(34, "MultiSelection", false);
                builder.AddAttribute(35, "Variant", Variant.Outlined);
                builder.AddAttribute(36, "Adornment", Adornment.End);
                builder.AddAttribute(37, "Validation", new Func<string>(() => customerDetailsDto.CustomerType));
                builder.AddAttribute(38, "Value", customerDetailsDto.CustomerType);
                builder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => customerDetailsDto.CustomerType = value));
                // The select stores the item value ("Cash" or "CreditNote"), not the display text
                // shown in the list.
                builder.AddAttribute(40, "ChildContent", (RenderFragment)BuildAccountTypeItems);
                builder.CloseComponent();
            }

            AddTextField(builder, 50, "Customer Name", customerDetailsDto.CustomerName, value => customerDetailsDto.CustomerName = value, () => customerDetailsDto.CustomerName);
            // Only this field passes a maxLength, so only the Gst input gets a MaxLength
            // attribute, set to 15.
            AddTextField(builder, 51, "Gst", customerDetailsDto.Gst, value => customerDetailsDto.Gst = value, () => customerDetailsDto.Gst, 15);
            AddTextField(builder, 52, "Address1", customerDetailsDto.Address1, value => customerDetailsDto.Address1 = value, () => customerDetailsDto.Address1);
            AddTextField(builder, 53, "Address2", customerDetailsDto.Address2, value => customerDetailsDto.Address2 = value, () => customerDetailsDto.Address2);
            AddTextField(builder, 54, "Contact Number", customerDetailsDto.ContactNumber, value => customerDetailsDto.ContactNumber = value, () => customerDetailsDto.ContactNumber);
            AddTextField(builder, 55, "Contact Person", customerDetailsDto.ContactPerson, value => customerDetailsDto.ContactPerson = value, () => customerDetailsDto.ContactPerson);
            AddTextField(builder, 56, "State", customerDetailsDto.State, value => customerDetailsDto.State = value, () => customerDetailsDto.State);
            AddTextField(builder, 57, "Referral Name", customerDetailsDto.ReferralName, value => customerDetailsDto.ReferralName = value, () => customerDetailsDto.ReferralName);
            AddTextField(builder, 58, "Referral Number", customerDetailsDto.ReferralNumber, value => customerDetailsDto.ReferralNumber = value, () => customerDetailsDto.ReferralNumber);
            AddTextField(builder, 59, "Referral Address", customerDetailsDto.ReferralAddress, value => customerDetailsDto.ReferralAddress = value, () => customerDetailsDto.ReferralAddress);
            AddTextField(builder, 60, "Aadhar Number", customerDetailsDto.AadharNumber, value => customerDetailsDto.AadharNumber = value, () => customerDetailsDto.AadharNumber);

            if (settingsViewModel.ProjectCostVisible)
            {
                builder.OpenComponent<MudNumericField<decimal>>(70);
                builder.AddAttribute(71, "Margin", Margin.Dense);
                builder.AddAttribute(72, "Label", "Project Cost");
                builder.AddAttribute(74, "Variant", Variant.Outlined);
                builder.AddAttribute(75, "Adornment", Adornment.End);
                builder.AddAttribute(76, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>");
                builder.AddAttribute(77, "Validation", new Func<decimal>(() => customerDetailsDto.ProjectCost));
                // Evaluated on each render; with _items left as the empty list it starts with,
                // this is false and the field is editable.
                builder.AddAttribute(78, "Disabled", _items.Any());
                builder.AddAttribute(79, "Value", customerDetailsDto.ProjectCost);
                builder.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => customerDetailsDto.ProjectCost = value));
                builder.CloseComponent();
            }

            // Both inputs share one helper; each passes its own change handler and the image field
            // its preview reads from.
            AddImageInput(builder, 90, OnChange, customerImage);
            AddImageInput(builder, 91, OnChangeAadhar, aadharImage);

            AddSwitch(builder, 100, "Active", customerDetailsDto.IsActive, value => customerDetailsDto.IsActive = value);
        }

        private void BuildAccountTypeItems(RenderTreeBuilder builder)
        {
            AddSelectItem(builder, 0, "Cash", "Cash A/c");
            AddSelectItem(builder, 1, "CreditNote", "Credit Note");
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            // Cancel is a plain click handler, while the Ok button below is a submit button, so
            // its click goes through EditForm validation and reaches OnValidSubmit only when the
            // model is valid.
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", Color.Secondary);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(6);
            builder.AddAttribute(7, "Size", Size.Small);
            builder.AddAttribute(8, "Variant", Variant.Filled);
            builder.AddAttribute(9, "Color", Color.Primary);
            builder.AddAttribute(10, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Ok")));
            builder.CloseComponent();
        }

        private void AddSwitch(RenderTreeBuilder builder, int sequence, string label, bool isChecked, Action<bool> checkedChanged)
        {
            // The region resets numbering, so the 0–5 used inside do not clash with the caller's
            // sequence at the same level.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSwitch<bool>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Color", Color.Success);
            builder.AddAttribute(3, "UncheckedColor", Color.Error);
            builder.AddAttribute(4, "Value", isChecked);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, checkedChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> valueChanged, Expression<Func<string>> validationFor, int? maxLength = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Adornment", Adornment.End);
            // When no length is given the attribute is left out entirely, and the component falls
            // back to its own default; skipping sequence 5 is allowed because numbers only need to
            // stay constant per call site.
            if (maxLength.HasValue)
            {
                builder.AddAttribute(5, "MaxLength", maxLength.Value);
            }
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();

            // The For expression names the model property whose validation messages appear under
            // this field, so it must point at a member of the object the EditForm validates.
            builder.OpenComponent<ValidationMessage<string>>(8);
            builder.AddAttribute(9, "For", validationFor);
            builder.AddAttribute(10, "style", "color:red");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddSelectItem(RenderTreeBuilder builder, int sequence, string value, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddAttribute(1, "Value", value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddImageInput(RenderTreeBuilder builder, int sequence, Func<InputFileChangeEventArgs, Task> onChange, ImageFile? image)
        {
            builder.OpenRegion(sequence);
            // Bootstrap-style wrapper markup around the file input, followed by a fixed-size
            // preview image.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-group");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "custom-file");
            builder.OpenComponent<InputFile>(4);
            builder.AddAttribute(5, "class", "custom-file-input");
            builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, onChange));
            // Restricts the browser's file picker to PNG, JPEG and GIF; the handlers themselves do
            // not check the type.
            builder.AddAttribute(7, "accept", "image/png, image/jpeg, image/gif");
            builder.AddAttribute(8, "id", "inputFile");
            builder.CloseComponent();
            builder.AddMarkupContent(9, "<label class=\"custom-file-label\" for=\"inputFile\">Choose file</label>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "img");
            // With no image, image?.base64data is null and the concatenation leaves only the
            // "data:image/png;base64," prefix as the source.
            builder.AddAttribute(11, "src", "data:image/png;base64," + image?.base64data);
            builder.AddAttribute(12, "style", "width:200px;height:200px;");
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion

        #region Cancel
        private void Cancel()
        {
            // Closes the dialog with a cancelled result; edits already typed into
            // customerDetailsDto are not undone here.
            MudDialog?.Cancel();
        }
        #endregion

        #region OnValidSubmit
        /// <summary>
        /// Reached only after validation succeeds; the photos are attached here, so choosing files
        /// without submitting leaves the DTO's photo properties unchanged.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            customerDetailsDto.CustomerPhoto = customerImage;
            customerDetailsDto.AadharPhoto = aadharImage;
            // The DTO, including the attached photos, travels back to whoever opened the dialog as
            // the result data.
            MudDialog?.Close(DialogResult.Ok(customerDetailsDto));
        }
        #endregion

        #region OnInitializedAsync
        /// <summary>
        /// Blazor renders once before this awaited call completes and again afterwards, so for an
        /// edit the select can briefly appear enabled until the server answer arrives.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (customerDetailsDto.id > 0)
            {
                // Fills the route placeholder with the record id, e.g. id 42 gives
                // "api/CustomerDetails/CustomerGlobalStatus/42".
                var typeOfData = await httpClient.GetItem<ApplicationDTO>("api/CustomerDetails/CustomerGlobalStatus/{id}".Replace("{id}", customerDetailsDto.id.ToString()));

                accountTypeDisable = typeOfData.CustomerAccountTypeDisable;

                // Loading the stored photos into the preview fields makes them show, and also
                // makes OnValidSubmit send them back unchanged unless the user picks a new file.
                customerImage = customerDetailsDto.CustomerPhoto;
                aadharImage = customerDetailsDto.AadharPhoto;

            }
        }
        #endregion

        #region OnChange
        /// <summary>
        /// Reads each selected file into memory and replaces customerImage, so with several files
        /// the last one wins.
        /// </summary>
        private async Task OnChange(InputFileChangeEventArgs e)
        {
            // GetMultipleFiles allows ten files by default and throws if more are selected; this
            // input has no multiple attribute, so normally one file arrives.
            IReadOnlyList<IBrowserFile> files = e.GetMultipleFiles();

            foreach (var file in files)
            {
                // Cleared for each chosen file, before the new image is read.
                customerDetailsDto.CustomerPhotoUrl = null;

                // The browser scales the image to fit within 640×480 while keeping its aspect
                // ratio and format, e.g. 1920×1080 becomes 640×360.
                var resizedImage = await file.RequestImageFileAsync(file.ContentType, 640, 480);

                // Sized from the resized file's reported length; OpenReadStream's default limit of
                // 512,000 bytes makes the read throw for larger results.
                var buf = new byte[resizedImage.Size];

                await using var stream = resizedImage.OpenReadStream();

                // ReadAsync may return fewer bytes than requested, so the loop keeps reading at
                // offset td until the buffer is full or the stream reports end with 0; any
                // unfilled tail stays zero.
                var td = 0;
                while (td < buf.Length)
                {
                    var n = await stream.ReadAsync(buf, td, buf.Length - td);
                    if (n == 0) break;
                    td += n;
                }

                // The same bytes are kept both raw and as base64, the latter feeding the img
                // preview's data URL.
                customerImage = new ImageFile()
                {
                    base64data = Convert.ToBase64String(buf),
                    contentType = file.ContentType,
                    fileName = file.Name,
                    bytes = buf
                };
            }

            message = "Click UPLOAD to continue";
        }
        #endregion

        #region OnChangeAadhar


        /// <summary>
        /// Same steps as OnChange, but clears AadharPhotoUrl and fills aadharImage, which the
        /// second preview and the DTO's AadharPhoto use.
        /// </summary>
        private async Task OnChangeAadhar(InputFileChangeEventArgs e)
        {
            IReadOnlyList<IBrowserFile> files = e.GetMultipleFiles();

            foreach (var file in files)
            {
                customerDetailsDto.AadharPhotoUrl = null;

                // Same 640×480 fit-within resize as the customer photo, keeping the original
                // format.
                var resizedImage = await file.RequestImageFileAsync(file.ContentType, 640, 480);

                var buf = new byte[resizedImage.Size];

                await using var stream = resizedImage.OpenReadStream();

                var td = 0;
                // Same partial-read loop as in OnChange: stops when the buffer is full or the
                // stream returns 0.
                while (td < buf.Length)
                {
                    var n = await stream.ReadAsync(buf, td, buf.Length - td);
                    if (n == 0) break;
                    td += n;
                }
                aadharImage = new ImageFile()
                {
                    base64data = Convert.ToBase64String(buf),
                    contentType = file.ContentType,
                    fileName = file.Name,
                    bytes = buf
                };
            }

            message = "Click UPLOAD to continue";
        }

        #endregion
    }
}
