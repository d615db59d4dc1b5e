/*
 * Recognises documents against IDP templates: OCR word positions, table layouts, template tests,
 * pipeline previews and, in ApplyTemplate, full recognition of a stored document. ApplyTemplate
 * loads a template with its samples, turns a PDF into image bytes, picks the sample whose document
 * size is closest to the image, and deserialises that sample's template and processing options.
 * When the image-processing feature is on and a transform is configured, the pipeline rewrites the
 * image first. Template coordinates are then scaled to the final image, and text and tables are
 * read from separate clones.
 */
using System.Text.Json;
using GalmeRo.Infrastructure.AI;

using Emgu.CV;
using Emgu.CV.Structure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Infrastructure;
using GalmeRo.IDP.Core.Constants;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.BusinessLogic;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.IDP.Core.SerializationTypes;
using GalmeRo.IDP.Core.SerializationTypes.Table;
using GalmeRo.IDP.Extensions;
using GalmeRo.IDP.Helpers;
using GalmeRo.IDP.ImageProcessing;
using GalmeRo.Infrastructure;
using TesseractOCR.Evvivio;


namespace GalmeRo.IDP.Services
{
    public class IdpTemplatesService(
        IMasterDatabaseFactory databaseFactory,
        IIdpElementsRecognizer idpElementsRecognizer,
        IdpImagePipelineBuilder imagePipelineBuilder,
        IPdfReader pdfReader,
        IImageCreator imageCreator,  ILogger<IdpTemplatesService> logger, IGptService gptService) : IIdpTemplatesService
    {
        public List<IdpTextElement> GetWordPositions(byte[] imageData, List<LanguageOptions> languages,
            ImageProcessingOptions imageProcessingOptions)
        {
            // The pipeline runs only when the feature flag is on and at least one transform is
            // configured; otherwise the recognizer gets the bytes unchanged. The same gate guards
            // TestTemplate, PreviewImageProcessing and ApplyTemplate.
            if (MasterFeatureManager.IsIdpImageProcessing() && imageProcessingOptions is not null  && imageProcessingOptions.TransformOptions.Any())
            {
                var pipeline = imagePipelineBuilder.BuildPipeline(imageProcessingOptions);
                imageData = pipeline.ExecutePipeline(imageData);
            }

            return idpElementsRecognizer.GetWordTextElements(imageData, languages);
        }

        public IdpTableLayout RecognizeTableLayout(byte[] imageData, IdpTablePropsElement tableProps)
        {
            // The Emgu image is disposed when this method returns, so the returned layout must not
            // depend on it.
            using var cvImage = GetCvImage(imageData);
            return idpElementsRecognizer.GetTableLayout(cvImage, tableProps);
        }

        public IdpTemplateResult TestTemplate(IdpTemplateStructure templateStructure, List<LanguageOptions> languages,
            ImageProcessingOptions imageProcessingOptions, byte[] testedImage)
        {
            using var image = MasterFeatureManager.IsIdpImageProcessing() && imageProcessingOptions is not null  && imageProcessingOptions.TransformOptions.Any() ?
                Image.LoadFromMemory(
                    imagePipelineBuilder.BuildPipeline(imageProcessingOptions).ExecutePipeline(testedImage))
                : Image.LoadFromMemory(testedImage);

            // Text recognition uses this copy and table recognition uses the original, so the two
            // calls work on separate image instances.
            using var clonedImage = image.Clone();
            var result = new IdpTemplateResult
            {
                TextElements = idpElementsRecognizer.GetTextElementsByTemplate(clonedImage, templateStructure, languages)
            };
            // Tables are recognised only if the template defines any; otherwise TableElements
            // keeps its default.
            if (templateStructure.TableElements.Any())
            {
                result.TableElements = idpElementsRecognizer.GetTableElements(image, templateStructure, languages);
            }

            return result;
        }

        public IdpPreviewImageResponse? PreviewImageProcessing(IdpTemplateStructure templateStructure,
            ImageProcessingOptions processingOptions, byte[] testedImage)
        {
            if (MasterFeatureManager.IsIdpImageProcessing() && processingOptions is not null && processingOptions.TransformOptions.Any())
            {
                var finalImage = imagePipelineBuilder.BuildPipeline(processingOptions).ExecutePipeline(testedImage);
                return new IdpPreviewImageResponse(Convert.ToBase64String(finalImage));
            }

            // Null means there was nothing to preview: the feature is off, the options are null,
            // or no transform is set.
            return null;
        }


        public async Task<IdpTemplateResult?> ApplyTemplate(long templateId, string fileExt,
            byte[] recognizedImageData)
        {
            // Загружаем шаблон IDP
            var idpTemplate = await databaseFactory.QuerySingleAsync<IdpTemplate>(query => query
                .Include(p => p.Samples!)
                .SingleOrDefaultAsync(p => p.Id == templateId));
            // A missing template, or one without samples, gives a null result rather than an
            // exception. The queue processor still passes that null to UpdateResult.
            if (idpTemplate is null || idpTemplate.Samples is null || !idpTemplate.Samples.Any())
            {
                return null;
            }

            // Languages go to the recognizer in ascending Order, each cast from its
            // LanguageOptionId.
            var languages = idpTemplate.TemplateLanguages.OrderBy(p => p.Order).Select(p => (LanguageOptions)p.LanguageOptionId).ToList();

            // 2. Результат распознавания
            var result = new IdpTemplateResult();

            // 3. Работа с распознаваемым изображением
            // A PDF is recognised by its page IdpConstants.PdfPageNumber, turned into image bytes first.
            if (fileExt.TrimStart('.').Equals(IdpConstants.PdfExtension, StringComparison.OrdinalIgnoreCase))
                recognizedImageData = GetImageBytesFromPdf(recognizedImageData, IdpConstants.PdfPageNumber)!;
            // This image is opened only to read its size for sample matching and is disposed in
            // the outer finally. Its size is taken before any pipeline step, unlike the ratios
            // below.
            var tempEvvivio = Image.LoadFromMemory(recognizedImageData);
            string tempFileName;
            try
            {
                var imageWidth = tempEvvivio.Width;
                var imageHeight = tempEvvivio.Height;

                // Выбираем наиболее подходящий sample по размеру
                var matchedSample = SelectBestMatchingSample(idpTemplate.Samples, imageWidth, imageHeight);
                // No sample is chosen only when every sample has an empty template string or one
                // that deserialises to null. In that case the first sample is used.
                if (matchedSample is null)
                {
                    matchedSample = idpTemplate.Samples[0]; // Если не нашли, берем первый
                }

                var templateString = matchedSample.TemplateString;
                var imageProcessingString = matchedSample.ImageProcessingString;


                // Десериализуем
                var idpTemplateStructure =
                    JsonSerializer.Deserialize<IdpTemplateStructure>(templateString);

                // An empty processing string means no pipeline; otherwise the JSON gives the
                // transforms to apply.
                var transformOptions =
                    string.IsNullOrEmpty(imageProcessingString) ? null
                        : JsonSerializer.Deserialize<ImageProcessingOptions>(imageProcessingString);

                var fileName = $"{Guid.NewGuid()}{fileExt}";
                tempFileName = Path.Combine(Path.GetTempPath(), fileName);

                using var recognizedImageEvvivio = MasterFeatureManager.IsIdpImageProcessing() && transformOptions is not null && transformOptions.TransformOptions.Any() ?
                    Image.LoadFromMemory(
                    imagePipelineBuilder.BuildPipeline(transformOptions).ExecutePipeline(recognizedImageData))
                    : Image.LoadFromMemory(recognizedImageData);

                // The ratios map template coordinates onto the processed image. For a 2480x3508
                // image and a 1240x1754 template both ratios are 2, so an element at X 100 with
                // width 300 becomes X 200 with width 600.
                var resizedTemplate = ResizeTemplate(idpTemplateStructure!, new TransformSettings
                {
                    RatioY = recognizedImageEvvivio.Height / idpTemplateStructure!.DocumentHeight,
                    RatioX = recognizedImageEvvivio.Width / idpTemplateStructure.DocumentWidth
                });

                // Text and table recognition each work on a clone, leaving recognizedImageEvvivio
                // intact for the saved result image.
                using var textImage = recognizedImageEvvivio.Clone();
                result.TextElements = idpElementsRecognizer.GetTextElementsByTemplate(textImage,
                    resizedTemplate, languages);


                if (resizedTemplate.TableElements.Any())
                {
                    using var tableImage = recognizedImageEvvivio.Clone();
                    result.TableElements =
                        idpElementsRecognizer.GetTableElements(tableImage, resizedTemplate,
                            languages);
                }

                // The result image is always written as a .jpg temp file, whatever the input
                // extension, and then read back for base64.
                fileName = Guid.NewGuid().ToString() + ".jpg";
                tempFileName = Path.Combine(Path.GetTempPath(), fileName);

                // A failure while saving or reading is swallowed. The result is still returned,
                // without base64 data, and its size may already be set.
                try
                {
                    result.ResultImageWidth = recognizedImageEvvivio.Width;
                    result.ResultImageHeight = recognizedImageEvvivio.Height;
                    recognizedImageEvvivio.Save(tempFileName);

                    var recognizedBytes = await File.ReadAllBytesAsync(tempFileName);
                    result.ResultImageBase64Data = Convert.ToBase64String(recognizedBytes);
                }
                catch
                {

                }
                finally
                {
                    // Runs whether or not saving succeeded; File.Delete does not throw when the
                    // file was never created.
                    File.Delete(tempFileName); // Удаляем временный файл
                }

                return result;

            }
            finally
            {
                tempEvvivio?.Dispose();
            }
        }

        /// <summary>
        /// Scales the structure in place and returns the same instance, so the deserialised
        /// template is changed, not copied. Each coordinate is multiplied by its ratio and
        /// converted back with ToInt.
        /// </summary>
        private static IdpTemplateStructure ResizeTemplate(IdpTemplateStructure templateStructure,
            TransformSettings transformSettings)
        {
            templateStructure.DocumentWidth *= transformSettings.RatioX;
            templateStructure.DocumentHeight *= transformSettings.RatioY;


            templateStructure.AnchorElements.ForEach(p =>
            {
                p.X = (p.X * transformSettings.RatioX).ToInt();
                p.Y = (p.Y * transformSettings.RatioY).ToInt();
                p.Width = (p.Width * transformSettings.RatioX).ToInt();
                p.Height = (p.Height * transformSettings.RatioY).ToInt();
            });

            templateStructure.SemanticElements.ForEach(p =>
            {
                p.X = (p.X * transformSettings.RatioX).ToInt();
                p.Y = (p.Y * transformSettings.RatioY).ToInt();
                p.Width = (p.Width * transformSettings.RatioX).ToInt();
                p.Height = (p.Height * transformSettings.RatioY).ToInt();
            });

            templateStructure.TableElements.ForEach(p =>
            {
                // Column widths follow the X ratio and row height follows the Y ratio, so columns
                // keep their share of the scaled table width apart from rounding.
                p.Columns.ForEach(column => { column.Width = (column.Width * transformSettings.RatioX).ToInt(); });

                p.RowHeight = (p.RowHeight * transformSettings.RatioY).ToInt();
                p.X = (p.X * transformSettings.RatioX).ToInt();
                p.Y = (p.Y * transformSettings.RatioY).ToInt();
                p.Width = (p.Width * transformSettings.RatioX).ToInt();
                p.Height = (p.Height * transformSettings.RatioY).ToInt();
            });
            return templateStructure;
        }

        public string? GetImageFromPdf(byte[] imageData, int? pageNumber = null)
        {
            try
            {
                var pdfProps = pdfReader.GetPageImages(imageData);
                // pageNumber is 1-based, so page 1 takes index 0. With no page number, all pages
                // are passed to ConcatenateImages. A page beyond the count throws, and the
                // exception is logged and rethrown.
                return imageCreator.ConcatenateImages(pageNumber.HasValue ? [pdfProps[pageNumber.Value - 1]] : pdfProps);
            }
            catch (Exception e)
            {
                 logger.LogError(e, "GetImageFromPdf error");
                 throw;
            }
        }

        public byte[]? GetImageBytesFromPdf(byte[] imageData, int? pageNumber = null)
        {
            try
            {
                var pdfProps = pdfReader.GetPageImages(imageData);
                // Follows the same page rule as GetImageFromPdf but returns bytes. ApplyTemplate
                // calls it with IdpConstants.PdfPageNumber.
                return imageCreator.ConcatenateBytes(pageNumber.HasValue ? [pdfProps[pageNumber.Value - 1]] : pdfProps);
            }
            catch (Exception e)
            {

                 logger.LogError(e, "GetImageBytesFromPdf error");
                 throw;
            }
          
        }
        /// <summary>
        /// Picks the sample whose DocumentWidth and DocumentHeight differ least from the image
        /// size, measured as the sum of the absolute differences. Returns null when no sample has a
        /// usable template.
        /// </summary>
        private IdpTemplateSample? SelectBestMatchingSample(
            List<IdpTemplateSample> samples,
            int imageWidth,
            int imageHeight)
        {
            IdpTemplateSample? bestMatch = null;
            double minDifference = double.MaxValue;
            foreach (var sample in samples)
            {
                var json = sample.TemplateString;
                if (string.IsNullOrEmpty(json))
                    continue;

                // Each candidate's template JSON is deserialised on every call just to read its
                // document size.
                var templateStructure = JsonSerializer.Deserialize<IdpTemplateStructure>(json);
                if (templateStructure is null)
                    continue;

                var templateWidth = templateStructure.DocumentWidth;
                var templateHeight = templateStructure.DocumentHeight;

                // Вычисляем разницу
                var widthDiff = Math.Abs(templateWidth - imageWidth);
                var heightDiff = Math.Abs(templateHeight - imageHeight);
                var totalDiff = widthDiff + heightDiff;

                // The strict comparison keeps the earlier sample on ties. For a 1000x1400 image,
                // samples of 1000x1500 and 1100x1400 both differ by 100, and the first one listed
                // wins.
                if (totalDiff < minDifference)
                {
                    minDifference = totalDiff;
                    bestMatch = sample;
                }
            }

            return bestMatch;
        }

        private IdpAlignmentResult AlignImages(IdpTemplateSample sample, byte[] testedImage)
        {
            var templataData = sample.TemplateImage!;

            var sampleCvImage = GetCvImage(templataData);
            var testedCvImage = GetCvImage(testedImage);

            return new IdpAlignmentResult()
            {
                SampleId = sample.Id,
                Score = 0,
                ResultImage = testedCvImage,
            };
        }

        /// <summary>
        /// The image is built from a file path, so the bytes go to a uniquely named temp .png file
        /// that is deleted in finally after loading. The caller owns and disposes the returned
        /// image.
        /// </summary>
        private Image<Bgr, byte> GetCvImage(byte[] imageData)
        {
            var fileName = Guid.NewGuid() + ".png";
            var tempFileName = Path.Combine(Path.GetTempPath(), fileName);

            try
            {
                File.WriteAllBytes(tempFileName, imageData);
                return new Image<Bgr, byte>(tempFileName);

            }
            finally
            {
                File.Delete(tempFileName);
            }
        }
    }
}
