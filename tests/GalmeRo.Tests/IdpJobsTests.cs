/*
 * Exercises document recognition: storing templates, samples and processes, background processing
 * of the recognition queue, and recognition itself on generated inputs. Documents are minimal
 * one-page PDFs written by MakePdf and turned into PNG by GetImageBytesFromPdf, so every asserted
 * word position, field box and table cell follows from the PDF coordinates: PDF y counts up from
 * the page's bottom, while pixels are twice the points with y counting down from the top.
 * CreateInvoiceProcessAsync stores a template with two samples of different sizes and a process on
 * it, used by the queue and recognition tests.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Idp.BusinessLogic;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.SerializationTypes;
using GalmeRo.IDP.Core.ViewModels;
using GalmeRo.IDP.Exceptions;
using GalmeRo.IDP.ImageProcessing;
using GalmeRo.IDP.Processors;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;

namespace GalmeRo.Tests;

/// <summary>
/// Document recognition (IDP: GalmeRo.IDP and GalmeRo.IDP.Core): templates and processes, the recognition queue with its
/// background processor, and recognition by template with Debian's Tesseract, OpenCV and pdfium.
/// </summary>
[Collection(nameof(MasterCollection))]
public class IdpJobsTests(MasterFixture master)
{
    // The test document: a 400x200 pt PDF page, rendered by the PDF reader at twice its size (800x400 px).
    private static readonly (string Text, int X, int Y)[] Invoice =
        [("INVOICE", 20, 150), ("4711", 220, 150), ("TOTAL", 20, 60), ("9850", 220, 60)];

    /// <summary>
    /// Number spans y 25 to 60 pt from the top and Total 115 to 150; "4711" has its baseline at 200
    /// - 150 = 50 pt and "9850" at 200 - 60 = 140, each inside its field. Doubled, the fields
    /// become (420, 50, 240, 70) and (420, 230, 240, 70), as J36 asserts.
    /// </summary>
    private static readonly string InvoiceTemplate = JsonSerializer.Serialize(new IdpTemplateStructure
    {
        // Half the page image: the recogniser scales the fields by 2.
        DocumentWidth = 400,
        DocumentHeight = 200,
        SemanticElements =
        [
            new IdpSemanticElement { Id = "n", Name = "Number", X = 210, Y = 25, Width = 120, Height = 35 },
            new IdpSemanticElement { Id = "t", Name = "Total", X = 210, Y = 115, Width = 120, Height = 35 },
        ],
    });

    [Fact]
    public async Task J34_templates_samples_and_processes_are_stored_listed_and_edited()
    {
        using var scope = master.Services.CreateScope();
        var templates = scope.ServiceProvider.GetRequiredService<IIdpTemplatesEntityService>();
        var samples = scope.ServiceProvider.GetRequiredService<IIdpTemplateSampleService>();
        var processes = scope.ServiceProvider.GetRequiredService<IIdpProcessesService>();
        var tag = Guid.NewGuid().ToString("N")[..8];

        // The order of SelectedLanguages is kept: the stored TemplateLanguages, sorted by Order,
        // give back 3 then 2.
        var invoice = await templates.CreateAsync(new IdpTemplateModel { Name = "Invoice " + tag, SelectedLanguages = [3, 2], Samples = [] });
        var receipt = await templates.CreateAsync(new IdpTemplateModel { Name = "Receipt " + tag, SelectedLanguages = [2], Samples = [] });
        // The first sample has the fields Number and Total; the second has Date and Total.
        var first = await samples.CreateAsync(new IdpTemplateSampleModelCreate { TemplateId = invoice.Id, Description = "A4", TemplateString = InvoiceTemplate });
        var second = await samples.CreateAsync(new IdpTemplateSampleModelCreate
        {
            TemplateId = invoice.Id,
            TemplateString = JsonSerializer.Serialize(new IdpTemplateStructure
            {
                LanguageOptions = LanguageOptions.English,
                SemanticElements = [new IdpSemanticElement { Id = "d", Name = "Date" }, new IdpSemanticElement { Id = "t", Name = "Total" }],
            }),
        });

        Assert.Equal(new[] { 3L, 2L }, (await templates.GetByNameAsync("Invoice " + tag)).TemplateLanguages.OrderBy(l => l.Order).Select(l => l.LanguageOptionId));
        Assert.Equal(2, await templates.CountSamplesAsync(invoice.Id));
        Assert.Equal(first.Id, (await samples.GetCurrentSampleByTemplateIdAsync(invoice.Id)).Id);
        // Without a sample id the names of all samples come back once each in first-seen order:
        // Number and Total, then Date. With first.Id only the other sample's names, Date and
        // Total, come back.
        Assert.Equal(new[] { "Number", "Total", "Date" }, await samples.GetSemanticElementNamesAsync(invoice.Id));
        Assert.Equal(new[] { "Date", "Total" }, await samples.GetSemanticElementNamesAsync(invoice.Id, first.Id));
        // The second sample was created without a description and maps to "".
        Assert.Equal(new Dictionary<long, string> { [first.Id] = "A4", [second.Id] = "" }, await samples.GetDescriptionsAsync(invoice.Id));
        // The receipt template has no sample, and the expected language option is Latin.
        Assert.Equal(LanguageOptions.Latin, await samples.GetLanguageOptionFromJsonAsync(receipt.Id));
        await samples.UpdateAsync(new IdpTemplateSampleModelEdit { Id = second.Id, Description = "Letter", TemplateString = InvoiceTemplate });
        Assert.Equal("Letter", (await samples.GetByIdAsync(second.Id)).Description);
        await samples.DeleteAsync(second.Id);
        Assert.Equal(1, await templates.CountSamplesAsync(invoice.Id));

        await templates.UpdateAsync(new IdpTemplateModel { Id = receipt.Id, Name = "Receipt " + tag, Description = "shop", SelectedLanguages = [1, 3] });
        var updated = await templates.GetByIdAsync(receipt.Id);
        Assert.Equal("shop", updated.Description);
        Assert.Equal(new[] { 1L, 3L }, updated.TemplateLanguages.OrderBy(l => l.Order).Select(l => l.LanguageOptionId));

        // CreateProcess returns "" on success and an error key otherwise.
        Assert.Equal("", await processes.CreateProcess(new IdpProcessInputModel { Name = "Invoices " + tag, TemplateId = invoice.Id }));
        Assert.Equal("", await processes.CreateProcess(new IdpProcessInputModel { Name = "Receipts " + tag, TemplateId = receipt.Id }));
        // A name that differs only in case is refused and nothing is stored.
        Assert.Equal("IdpProcessWithTheSameNameAlreadyExistsError",
            await processes.CreateProcess(new IdpProcessInputModel { Name = "INVOICES " + tag, TemplateId = receipt.Id }));
        // GetProcessIdByName gives null for an unknown name, which the delete step checks at the
        // end.
        var receiptsId = (await processes.GetProcessIdByName("Receipts " + tag))!.Value;
        Assert.Equal("", await processes.UpdateProcess(new IdpProcessInputModel { Id = receiptsId, Name = "Shop receipts " + tag, TemplateId = receipt.Id }));
        // UsingInProcessAsync is true while a process refers to the template and false once that
        // process is deleted.
        Assert.True(await templates.UsingInProcessAsync(receipt.Id));
        Assert.Contains(invoice.Id.ToString(), (await processes.GetTemplatesSelectList()).Select(i => i.Value));

        var listed = await scope.ServiceProvider.GetRequiredService<IIdpProcessListService>()
            .ListAsync(new IdpProcessListFilter { SearchTerm = tag }, [], 0, 10);
        Assert.Equal(new[] { "Invoices " + tag, "Shop receipts " + tag }, listed.Items.Select(i => i.Name));
        var templateList = await scope.ServiceProvider.GetRequiredService<IIdpTemplateListService>()
            .ListAsync(new IdpTemplateListFilter { SearchTerm = tag }, [], 0, 10);
        Assert.Equal(new[] { "Invoice " + tag, "Receipt " + tag }, templateList.Items.Select(i => i.Name));

        await processes.DeleteProcess(receiptsId);
        Assert.Null(await processes.GetProcessIdByName("Shop receipts " + tag));
        Assert.False(await templates.UsingInProcessAsync(receipt.Id));
    }

    [Fact]
    public async Task J35_a_stored_and_queued_document_is_recognised_in_the_background_and_a_text_file_fails()
    {
        // Exactly one IdpRecognitionProcessor runs as a hosted service; it, not the test, takes
        // the queued items.
        Assert.Single(master.Services.GetServices<IHostedService>().OfType<IdpRecognitionProcessor>());
        using var scope = master.Services.CreateScope();
        var storage = scope.ServiceProvider.GetRequiredService<IIdpStorageService>();
        var queue = scope.ServiceProvider.GetRequiredService<IIdpQueueService>();
        var processId = await CreateInvoiceProcessAsync(scope.ServiceProvider);
        var png = RenderInvoice(scope.ServiceProvider);

        // UploadFileAsync returns the stored file's id, which AddItem ties to the process.
        var document = await queue.AddItem(processId, await storage.UploadFileAsync(png, "invoice.png"));
        // A text file is queued too; it ends in StartingError.
        var text = await queue.AddItem(processId, await storage.UploadFileAsync(Encoding.UTF8.GetBytes("INVOICE 4711"), "invoice.txt"));
        // The editor's preview turns the PDF into an image in a request of its own, which ends before the PDF is queued.
        using (var preview = master.Services.CreateScope())
            RenderInvoice(preview.ServiceProvider);
        var pdf = await queue.AddItem(processId, await storage.UploadFileAsync(MakePdf(400, 200, Invoice, 0), "invoice.pdf"));
        // The stored file comes back byte for byte.
        Assert.Equal(png, await storage.GetFileByIdAsync(document.FileId));

        // Waits up to 120 s, polling every 500 ms, while any of the three items is still Added or
        // Started.
        var deadline = DateTime.UtcNow.AddSeconds(120);
        while ((await queue.GetItem(text.Id, default)).Status is IdpQueueItemStatus.Added or IdpQueueItemStatus.Started ||
               (await queue.GetItem(document.Id, default)).Status is IdpQueueItemStatus.Added or IdpQueueItemStatus.Started ||
               (await queue.GetItem(pdf.Id, default)).Status is IdpQueueItemStatus.Added or IdpQueueItemStatus.Started)
        {
            Assert.True(DateTime.UtcNow < deadline, "the processor took no item");
            await Task.Delay(500);
        }

        var recognised = await queue.GetItem(document.Id, default);
        Assert.Equal(IdpQueueItemStatus.Processed, recognised.Status);
        // ResultJson holds the recognised fields as a serialised IdpTemplateResult.
        var result = JsonSerializer.Deserialize<IdpTemplateResult>(recognised.ResultJson!)!;
        Assert.Equal(new[] { "Number:4711", "Total:9850" }, result.TextElements.Select(e => e.Name + ":" + e.Text.Trim()));
        // The result image is the PNG's own size: the 400x200 pt page at twice its size.
        Assert.Equal((800, 400), (result.ResultImageWidth, result.ResultImageHeight));
        // A PDF is recognised by its first page.
        var fromPdf = await queue.GetItem(pdf.Id, default);
        Assert.Equal(IdpQueueItemStatus.Processed, fromPdf.Status);
        Assert.Equal(new[] { "Number:4711", "Total:9850" },
            JsonSerializer.Deserialize<IdpTemplateResult>(fromPdf.ResultJson!)!.TextElements.Select(e => e.Name + ":" + e.Text.Trim()));
        // The text file cannot be read as a document, so its item fails at the start.
        Assert.Equal(IdpQueueItemStatus.StartingError, (await queue.GetItem(text.Id, default)).Status);
        var details = await scope.ServiceProvider.GetRequiredService<IIdpProcessesService>().BuildQueueItemDetailsViewModel(processId);
        // The details list the items newest first: the PDF, the text file, then the PNG, the
        // reverse of their queuing.
        Assert.Equal(new[] { "invoice.pdf:Processed", "invoice.txt:StartingError", "invoice.png:Processed" }, details.Select(d => d.FileName + ":" + d.Status));
    }

    [Fact]
    public async Task J36_a_document_is_recognised_by_its_template_sample_of_the_nearest_size()
    {
        using var scope = master.Services.CreateScope();
        var recogniser = scope.ServiceProvider.GetRequiredService<IIdpTemplatesService>();
        var processId = await CreateInvoiceProcessAsync(scope.ServiceProvider);
        // The process's input model gives the template the process was created on.
        var templateId = (await scope.ServiceProvider.GetRequiredService<IIdpProcessesService>().BuildProcessInputModel(processId)).TemplateId;
        var png = RenderInvoice(scope.ServiceProvider);

        // The template has a 2000x3000 sample with only a "Wrong" field and the 400x200 invoice
        // sample; getting Number and Total shows the invoice sample was used for the 800x400
        // image.
        var result = (await recogniser.ApplyTemplate(templateId, ".png", png))!;

        Assert.Equal(new[] { "Number:4711", "Total:9850" }, result.TextElements.Select(e => e.Name + ":" + e.Text.Trim()));
        Assert.Equal(new[] { (420, 50, 240, 70), (420, 230, 240, 70) }, result.TextElements.Select(e => (e.X, e.Y, e.Width, e.Height)));
        Assert.All(result.TextElements, e => Assert.True(e.Confidence > 0.6));
        // A field with no width is refused.
        var empty = JsonSerializer.Deserialize<IdpTemplateStructure>(InvoiceTemplate)!;
        // Setting Number's width to 0 makes TestTemplate throw RecognizedAreaException.
        empty.SemanticElements[0].Width = 0;
        Assert.Throws<RecognizedAreaException>(() => recogniser.TestTemplate(empty, [LanguageOptions.English], null!, png));
    }

    [Fact]
    public void J36_a_pdf_page_becomes_an_image_whose_words_come_back_with_positions()
    {
        using var scope = master.Services.CreateScope();
        var recogniser = scope.ServiceProvider.GetRequiredService<IIdpTemplatesService>();
        var pdf = MakePdf(400, 200, Invoice, 0);

        // Pages are counted from 1.
        var png = recogniser.GetImageBytesFromPdf(pdf, 1);
        var words = recogniser.GetWordPositions(png, [LanguageOptions.English], null!);

        // A 400x200 pt page becomes 800x400 px.
        Assert.Equal((800, 400), ImageSize(png));
        Assert.Equal(Invoice.Select(w => w.Text), words.Select(w => w.Text));
        // Each word starts where it was written: x twice its PDF x, its capitals' top about 0.72 of the
        // 40 px font size above the baseline.
        Assert.All(words.Zip(Invoice), p =>
        {
            // For "INVOICE" written at x 20 pt, the word's X must lie between 40 and 46 px.
            Assert.InRange(p.First.X, p.Second.X * 2, p.Second.X * 2 + 6);
            // For "INVOICE" at y 150 pt the baseline sits at (200 - 150) * 2 = 100 px from the
            // top, so its top must lie between 69 and 74 px.
            Assert.InRange(p.First.Y, (200 - p.Second.Y) * 2 - 31, (200 - p.Second.Y) * 2 - 26);
        });
        // GetImageFromPdf gives the same PNG bytes as a Base64 string.
        Assert.Equal(png, Convert.FromBase64String(recogniser.GetImageFromPdf(pdf, 1)));
        // The page number counts from one; a one-page document has no second page.
        Assert.Throws<ArgumentOutOfRangeException>(() => recogniser.GetImageBytesFromPdf(pdf, 2));
    }

    [Fact]
    public void J36_pre_processing_greys_binarises_and_deskews_a_scan()
    {
        using var scope = master.Services.CreateScope();
        var recogniser = scope.ServiceProvider.GetRequiredService<IIdpTemplatesService>();
        var pipelines = scope.ServiceProvider.GetRequiredService<IdpImagePipelineBuilder>();
        // Four lines turned by 3 degrees: the line's last word sits 30 px higher than its first.
        var lines = new[] { "THE QUICK BROWN FOX", "JUMPS OVER THE LAZY", "DOG AND THEN RUNS", "AWAY FROM THE FARM" };
        // Lines start at x 40 pt with baselines at 240, 190, 140 and 90 pt on a 400x300 pt page,
        // the text turned by 3 degrees.
        var scan = recogniser.GetImageBytesFromPdf(MakePdf(400, 300, lines.Select((l, i) => (l, 40, 240 - 50 * i)).ToArray(), 3), 1);

        // Binarize, then Deskew, applied in the order listed.
        var clean = pipelines.BuildPipeline(new ImageProcessingOptions { TransformOptions = [ImageTransformOptions.Binarize, ImageTransformOptions.Deskew] })
            .ExecutePipeline(scan);

        // Binarisation leaves a 1-bit PNG.
        Assert.Equal(PngBitDepth.Bit1, SixLabors.ImageSharp.Image.Identify(clean).Metadata.GetPngMetadata().BitDepth);
        var words = recogniser.GetWordPositions(clean, [LanguageOptions.English], null!);
        Assert.Equal(lines.SelectMany(l => l.Split(' ')), words.Select(w => w.Text));
        // Each line has four words, so Chunk(4) yields the lines; a first and last word within 4
        // px of the same Y show the tilt was removed.
        Assert.All(words.Chunk(4), line => Assert.InRange(line[3].Y - line[0].Y, -4, 4));
        // Histogram equalisation (OpenCV) reads the image at a quarter of its size.
        var equalised = pipelines.BuildPipeline(new ImageProcessingOptions { TransformOptions = [ImageTransformOptions.EqualizeHistogram] })
            .ExecutePipeline(scan);
        // The 400x300 pt page renders at 800x600 px; 200x150 is a quarter of each side.
        Assert.Equal((200, 150), ImageSize(equalised));
        // Otsu binarisation takes grey images only.
        Assert.Throws<ArgumentException>(() => scope.ServiceProvider.GetRequiredService<IIdpImgTransformService>().Binarize(scan));
    }

    [Fact]
    public void J36_a_table_grid_is_found_with_its_columns_and_rows()
    {
        using var scope = master.Services.CreateScope();
        var recogniser = scope.ServiceProvider.GetRequiredService<IIdpTemplatesService>();
        // 3 rows of 4 cells, 75x40 pt each, from (50, 50) pt below the page's top, with small text that is no line.
        var cells = Enumerable.Range(0, 12).Select(i => (Row: i / 4, Column: i % 4)).ToList();
        // One stroked rectangle ("x y w h re S") per cell: columns start at 50, 125, 200 and 275
        // pt and rows at 160, 120 and 80 pt, so the table spans x 50 to 350 pt and y 80 to 200 pt,
        // which is 50 pt below the 250 pt page's top.
        var grid = string.Concat(cells.Select(c => $"{50 + 75 * c.Column} {160 - 40 * c.Row} 75 40 re S\n"));
        // Each cell gets a 9 pt label ("11" to "34") 10 pt right of and 14 pt above its
        // bottom-left corner; "1 w" sets a 1 pt line width for the grid.
        var png = recogniser.GetImageBytesFromPdf(MakePdf(400, 250,
            cells.Select(c => ($"{c.Row + 1}{c.Column + 1}", 60 + 75 * c.Column, 174 - 40 * c.Row)).ToArray(), 0, 9, "1 w " + grid), 1);

        // The search region spans x 60 to 760 and y 80 to 360 px, enclosing the table at 100 to
        // 700 and 100 to 340 px.
        var layout = recogniser.RecognizeTableLayout(png, new() { X = 60, Y = 80, Width = 700, Height = 280 });

        // In pixels the table is at (100, 100), 600x240, with 150x80 cells.
        Assert.InRange(layout.TableRegion.X, 96, 102);
        Assert.InRange(layout.TableRegion.Y, 96, 102);
        Assert.InRange(layout.TableRegion.Width, 598, 608);
        Assert.Equal(4, layout.Columns.Count);
        Assert.All(layout.Columns, c => Assert.InRange(c.Width, 144, 150));
        Assert.Equal(3, layout.RowHeights.Count);
        Assert.All(layout.RowHeights, h => Assert.InRange(h, 74, 80));
        // A region with no grid in it has no layout.
        Assert.Null(recogniser.RecognizeTableLayout(png, new() { X = 0, Y = 0, Width = 800, Height = 90 }));
    }

    [Fact]
    public void J36_a_file_that_is_neither_an_image_nor_a_pdf_is_refused()
    {
        using var scope = master.Services.CreateScope();
        var recogniser = scope.ServiceProvider.GetRequiredService<IIdpTemplatesService>();

        // The recogniser reads images only: a PDF goes through the PDF reader first, which reads PDFs only.
        Assert.Throws<IOException>(() => recogniser.GetWordPositions(MakePdf(400, 200, Invoice, 0), [LanguageOptions.English], null!));
        // Text bytes handed to the PDF reader make Docnet fail to load a document.
        Assert.Throws<Docnet.Core.Exceptions.DocnetLoadDocumentException>(() => recogniser.GetImageBytesFromPdf(Encoding.UTF8.GetBytes("INVOICE 4711"), 1));
    }

    /// <summary>
    /// A process on an English template with the invoice sample and a sample of another size.
    /// </summary>
    private static async Task<long> CreateInvoiceProcessAsync(IServiceProvider services)
    {
        // One name for both the template and the process, so the process id can be looked up by
        // it.
        var name = "Invoice " + Guid.NewGuid().ToString("N")[..8];
        var template = await services.GetRequiredService<IIdpTemplatesEntityService>().CreateAsync(new IdpTemplateModel { Name = name, SelectedLanguages = [3], Samples = [] });
        var samples = services.GetRequiredService<IIdpTemplateSampleService>();
        // A sample of a very different size, with a single "Wrong" field, so that recognising
        // Number and Total proves the invoice sample was chosen.
        await samples.CreateAsync(new IdpTemplateSampleModelCreate
        {
            TemplateId = template.Id,
            TemplateString = JsonSerializer.Serialize(new IdpTemplateStructure
            {
                DocumentWidth = 2000,
                DocumentHeight = 3000,
                SemanticElements = [new IdpSemanticElement { Id = "w", Name = "Wrong", X = 1, Y = 1, Width = 10, Height = 10 }],
            }),
        });
        await samples.CreateAsync(new IdpTemplateSampleModelCreate { TemplateId = template.Id, TemplateString = InvoiceTemplate });
        var processes = services.GetRequiredService<IIdpProcessesService>();
        Assert.Equal("", await processes.CreateProcess(new IdpProcessInputModel { Name = name, TemplateId = template.Id }));
        // CreateProcess returns only an error key, so the new id is looked up by name.
        return (await processes.GetProcessIdByName(name))!.Value;
    }

    /// <summary>
    /// Renders page 1 of the invoice PDF; each call yields the same bytes.
    /// </summary>
    private static byte[] RenderInvoice(IServiceProvider services) =>
        services.GetRequiredService<IIdpTemplatesService>().GetImageBytesFromPdf(MakePdf(400, 200, Invoice, 0), 1);

    private static (int, int) ImageSize(byte[] image)
    {
        // Identify reads the image header for its size without decoding the pixels.
        var info = SixLabors.ImageSharp.Image.Identify(image);
        return (info.Width, info.Height);
    }

    /// <summary>
    /// A one-page PDF of the given size in points with each text in Helvetica (20 pt) at its baseline
    /// point, turned by the angle in degrees, over the given drawing (PDF path operators).
    /// </summary>
    private static byte[] MakePdf(int width, int height, (string Text, int X, int Y)[] texts, double angle, int fontSize = 20, string drawing = "")
    {
        // Degrees to radians; the text matrix [cos sin -sin cos x y] turns the text
        // counterclockwise about its baseline point, and InvariantCulture keeps '.' as the decimal
        // separator PDF needs.
        var (cos, sin) = (Math.Cos(angle * Math.PI / 180), Math.Sin(angle * Math.PI / 180));
        // Each text gets its own BT/ET block, with the font size in the Tf operator.
        var content = drawing + string.Concat(texts.Select(t => string.Format(CultureInfo.InvariantCulture,
            "BT /F1 {6} Tf {0:F4} {1:F4} {2:F4} {0:F4} {3} {4} Tm ({5}) Tj ET\n", cos, sin, -sin, t.X, t.Y, t.Text, fontSize)));
        // Objects are numbered 1 to 5 by their position here, which the "2 0 R", "4 0 R" and "5 0
        // R" references rely on.
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {width} {height}] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {content.Length} >>\nstream\n{content}endstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            // Each object's offset is taken before it is written; as the content is ASCII,
            // characters equal bytes, which also keeps /Length right.
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = pdf.Length;
        // Entry 0 is the free-list head, followed by one 20-byte entry per object: a 10-digit
        // offset, a 5-digit generation and "n".
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        // Size counts entry 0 as well, and startxref gives the offset of the xref table.
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
