/*
 * Runs Tesseract OCR over page images to extract word elements, template-defined text regions and
 * tables. Template regions are first moved by anchor deltas: anchor regexes are matched against
 * recognized words, and the offset between each anchor's template center and its matched word's
 * center is averaged per target element and applied to that element's rectangle, clamped to the
 * image. Text regions are read by moving the page's RegionOfInterest over one processed page, and
 * regions with parameters hand their OCR text to the GPT service. Tables are cut into a cell grid
 * from the template's column widths and row heights. Each cell is read by walking Tesseract's
 * layout tree and is numbered into rows and columns by clustering coordinates within 5 pixels. A
 * separate EmguCV path detects ruled table borders and cells from the image itself.
 */
using AutoMapper.Internal;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.IDP.Core.Constants;
using GalmeRo.IDP.Core.SerializationTypes;
using GalmeRo.IDP.Extensions;
using GalmeRo.IDP.Core.SerializationTypes.Table;
using GalmeRo.Infrastructure.AI;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using GalmeRo.IDP.Exceptions;
using TesseractOCR.Layout;
using TesseractOCR.Evvivio;
using TesseractOCR;
using Microsoft.Extensions.Logging;
using TesseractOCR.Enums;
using GalmeRo.IDP.Validators;

namespace GalmeRo.IDP.Helpers
{
    public class IdpElementsRecognizer : IIdpElementsRecognizer
    {
        private readonly IGptService _gptService;
        /// <summary>
        /// Tesseract data folder under the application base directory; every method builds a fresh
        /// Engine from it per call.
        /// </summary>
        private readonly string _tesseractFolder;
        public IdpElementsRecognizer(IGptService gptService)
        {
            _gptService = gptService;
            _tesseractFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IdpConstants.TESSERACT_DEFAULT_FOLDER);
        }
        
        /// <summary>
        /// Recognizes the whole image with sparse-text plus orientation detection and returns
        /// word-level elements; the image, engine and page are disposed before returning.
        /// </summary>
        public List<IdpTextElement> GetWordTextElements(byte[] imageData, List<LanguageOptions> languages)
        {
            // The language list is reduced to the single Tesseract language string the Engine
            // takes.
            var language = LanguageOptionsExtensions.GetTessDataFilePref(languages);
            using (var picture = TesseractOCR.Evvivio.Image.LoadFromMemory(imageData))
            using (var engine = new Engine(_tesseractFolder, language, EngineMode.Default))
            using (var page = engine.Process(picture, PageSegMode.SparseTextOsd))
            {
                return page.GetWordTextElements();
            }
        }

        /// <summary>
        /// The picture is disposed here by its using block, so the caller cannot reuse it
        /// afterwards. The image is processed once, and each semantic element is then read by
        /// moving RegionOfInterest over the same page.
        /// </summary>
        public List<IdpTextElement> GetTextElementsByTemplate(TesseractOCR.Evvivio.Image picture, IdpTemplateStructure template, List<LanguageOptions> languages)
        {
            var language = LanguageOptionsExtensions.GetTessDataFilePref(languages);
            using (var engine = new Engine(_tesseractFolder, language, EngineMode.Default))
            using (picture)
            using (var page = engine.Process(picture, PageSegMode.SparseTextOsd))
            {
                var idpTextElementsList = new List<IdpTextElement>();
                // Keyed by element id; the dictionary is empty when the template has no anchor
                // connections, and the loop then falls back to each element's own template
                // rectangle.
                var actualRegions = ComputeActualRegionsByAnchorDeltas(page, template, template.SemanticElements.Cast<CanvasElement>().ToList());
                var validator = new RectValidator();
                foreach (var element in template.SemanticElements)
                {
                    if (!actualRegions.TryGetValue(element.Id, out var regionRect))
                        regionRect = new TesseractOCR.Rect(element.X, element.Y, element.Width, element.Height);

                    // Rectangles are checked before they become the region of interest; one
                    // invalid rectangle throws and aborts the whole template instead of skipping
                    // that element.
                    validator.Validate(regionRect);
                    if (!validator.IsValid)
                        throw new RecognizedAreaException(validator.Error);
                    page.RegionOfInterest = regionRect;
                    // Read after RegionOfInterest is assigned, so the confidence belongs to this
                    // region only.
                    var confidence = page.MeanConfidence;
                    if (element.Parameters.Count > 0)
                    {
                        // Blocks on the asynchronous GPT call via Result; the element produced
                        // carries the AI result and an empty text.
                        idpTextElementsList.Add(GetAiElements(_gptService.GetChatRequestAsync(page.Text, element.Parameters).Result, regionRect.X1, regionRect.Y1, regionRect.Width, regionRect.Height, confidence, element.Name));
                    }
                    else
                    {
                        var text = page.Text;
                        // Plain regions keep the raw OCR text and an empty AI-result collection.
                        var resultIdpTextElement = new IdpTextElement(regionRect.X1, regionRect.Y1, regionRect.Width, regionRect.Height, text, confidence, [])
                        {
                            Name = element.Name
                        };
                        idpTextElementsList.Add(resultIdpTextElement);
                    }
                }

                return idpTextElementsList;
            }
        }

        /// <summary>
        /// When the template has any anchor connection, every element in elementList gets a
        /// rectangle, moved or not; otherwise the result is empty. Words are recognized only if
        /// some listed element is an anchor target, which avoids a full word pass when no delta can
        /// apply.
        /// </summary>
        public Dictionary<string, Rect> ComputeActualRegionsByAnchorDeltas(Page page, IdpTemplateStructure template, List<CanvasElement> elementList)
        {
            var resultNewRectByElementId = new Dictionary<string, Rect>();
            var semanticElementIdList = elementList.Select(t => t.Id).ToList();
            var anchorElementIdList = template.AnchorConnections.Select(t => t.TargetBlockId).ToList();
            if (anchorElementIdList.Any())
            {
                var semanticElementsAnchorDeltas = new Dictionary<string, Point>();
                if (semanticElementIdList.Intersect(anchorElementIdList).Any())
                {
                    var recognizedWords = page.GetWordTextElements();
                    semanticElementsAnchorDeltas = GetSemanticElementsAnchorDeltas(template, recognizedWords);
                }
                foreach (var element in elementList)
                {
                    var x = element.X;
                    var y = element.Y;
                    var w = element.Width;
                    var h = element.Height;
                    // Elements without a computed delta keep their template rectangle unchanged.
                    if (semanticElementsAnchorDeltas.TryGetValue(element.Id, out var delta))
                    {
                        // Clamping keeps the shifted box inside the page: x=20 with delta -30
                        // gives -10, which becomes 0; x=950, w=100 on a 1000-wide image becomes
                        // 900.
                        x += delta.X;
                        if (x < 0)
                        {
                            x = 0;
                        }
                        else if (x + w > page.Image.Width)
                        {
                            x = page.Image.Width - w;
                        }
                        y += delta.Y;
                        if (y < 0)
                        {
                            y = 0;
                        }
                        else if (y + h > page.Image.Height)
                        {
                            y = page.Image.Height - h;
                        }
                    }
                    // Add throws if two elements share an Id.
                    resultNewRectByElementId.Add(element.Id, new Rect(x, y, w, h));
                }
            }
            return resultNewRectByElementId;
        }

        /// <summary>
        /// For each target block, every connected anchor whose regex matches a recognized word adds
        /// one offset, from the anchor's template center to the matched word's center. The offsets
        /// are averaged and rounded. Targets with no match get no entry and therefore stay at their
        /// template position.
        /// </summary>
        public Dictionary<string, Point> GetSemanticElementsAnchorDeltas(IdpTemplateStructure template, List<IdpTextElement> recognizedWords)
        {
            var resultDictionary = new Dictionary<string, Point>();
            var connectionGroups = template.AnchorConnections.GroupBy(g => g.TargetBlockId);
            foreach (var group in connectionGroups)
            {
                // Collecting the central coordinates of the recognized element in relation to the anchor
                var resultDeltasX = new List<int>();
                var resultDeltasY = new List<int>();
                foreach (var anchorConnection in group)
                {
                    // First throws if a connection names a source id missing from AnchorElements.
                    var anchorElement = template.AnchorElements.First(f => f.Id == anchorConnection.SourceBlockId);
                    if (!string.IsNullOrWhiteSpace(anchorElement.RegularExpression))
                    {
                        // Matching is case-insensitive, and a match running past 500 ms raises a
                        // timeout exception that is not caught here.
                        var anchorRegex = new Regex(anchorElement.RegularExpression, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(500));
                        var candidates = recognizedWords.Where(w => !string.IsNullOrWhiteSpace(w.Text) && anchorRegex.IsMatch(w.Text)).ToArray();
                        if (candidates.Length != 0)
                        {
                            var anchorX = anchorElement.X;
                            var anchorY = anchorElement.Y;
                            var anchorWidth = anchorElement.Width;
                            var anchorHeight = anchorElement.Height;
                            // Integer division: X=100, Width=51 gives centerX 125.
                            var centerX = anchorX + anchorWidth / 2;
                            var centerY = anchorY + anchorHeight / 2;
                            if (candidates.Length > 1)
                            {
                                // With several matches, the word whose center is nearest by
                                // Euclidean distance wins; OrderBy is stable, so ties keep
                                // recognition order.
                                var closest = candidates
                                    .OrderBy(o => Math.Sqrt(Math.Pow((o.X + o.Width / 2d) - centerX, 2) + Math.Pow((o.Y + o.Height / 2d) - centerY, 2)))
                                    .First();
                                // Anchor center (125,40) and word X=140, Width=30, Y=50, Height=10
                                // give center (155,55) and delta (30,15).
                                resultDeltasX.Add((closest.X + closest.Width / 2) - centerX);
                                resultDeltasY.Add((closest.Y + closest.Height / 2) - centerY);
                            }
                            else
                            {
                                resultDeltasX.Add((candidates[0].X + candidates[0].Width / 2) - centerX);
                                resultDeltasY.Add((candidates[0].Y + candidates[0].Height / 2) - centerY);
                            }
                        }
                    }
                }
                // Average of delta arrays
                if (resultDeltasX.Count > 0 && resultDeltasY.Count > 0)
                {
                    // Math.Round rounds halves to even: deltas 10 and 13 average 11.5 and become
                    // 12, while 10.5 would become 10.
                    resultDictionary[group.Key] = new Point(
                        (int)Math.Round(resultDeltasX.Average()),
                        (int)Math.Round(resultDeltasY.Average())
                    );
                }
            }
            return resultDictionary;
        }

        /// <summary>
        /// Processes the picture once as a single block, then handles each table element in turn.
        /// Each table is shifted by anchors and then split into cells from the template's column
        /// and row definitions rather than from detected lines, and every cell is OCR'd separately.
        /// </summary>
        public List<IdpTableElement> GetTableElements(TesseractOCR.Evvivio.Image picture, IdpTemplateStructure templateStructure,
            List<LanguageOptions> languages)
        {
            var res = new List<IdpTableElement>();
            
            var language = LanguageOptionsExtensions.GetTessDataFilePref(languages);
            using (var engine = new Engine(_tesseractFolder, language, EngineMode.Default))
            using (picture)
            using (var page = engine.Process(picture, PageSegMode.SingleBlock))
            {
                var actualRegions = ComputeActualRegionsByAnchorDeltas(
                    page,
                    templateStructure,
                    templateStructure.TableElements.Cast<CanvasElement>().ToList()
                );

                var validator = new RectValidator();

                foreach (var tableElement in templateStructure.TableElements)
                {
                    if (!actualRegions.TryGetValue(tableElement.Id, out var regionRect))
                        regionRect = new TesseractOCR.Rect(tableElement.X, tableElement.Y, tableElement.Width, tableElement.Height);

                    validator.Validate(regionRect);
                    if (!validator.IsValid)
                        throw new RecognizedAreaException(validator.Error);

                    // Writes the shifted rectangle back into the caller's template object, because
                    // BuildTableLayout reads the position and size from these fields.
                    tableElement.X = regionRect.X1;
                    tableElement.Y = regionRect.Y1;
                    tableElement.Width = regionRect.Width;
                    tableElement.Height = regionRect.Height;

                    var finalLayout = BuildTableLayout(tableElement);
                    // A null layout ends the method, returning only the tables finished so far.
                    if (finalLayout == null)
                    {
                        return res;
                    }
                    
                    var tableRegion = finalLayout.TableRegion;

                    var tableElementResult = new IdpTableElement(tableElement.Name,
                        tableRegion.X,
                        tableRegion.Y,
                        tableRegion.Width,
                        tableRegion.Height);

                    // Column indices come from sorted distinct cell X values, and a value within 5
                    // pixels of any earlier key reuses the last index. X 10, 13, 120 map to 0, 0,
                    // 1; because the check chains, 10, 14, 18 all map to 0.
                    var normalizedX = finalLayout.CellRegionsList.Select(s => s.X).Distinct().OrderBy(o => o).ToArray();

                    var xMap = new Dictionary<int, int>();
                    var idCount = 0;
                    foreach (var coord in normalizedX)
                    {
                        if (xMap.Any(a => a.Key + 5 >= coord))
                            xMap[coord] = idCount - 1;
                        else
                        {
                            xMap[coord] = idCount;
                            idCount++;
                        }
                    }

                    // Row indices are built the same way from cell Y values.
                    var normalizedY = finalLayout.CellRegionsList.Select(s => s.Y).Distinct().OrderBy(o => o).ToArray();

                    var yMap = new Dictionary<int, int>();
                    var yIdCount = 0;
                    foreach (var coord in normalizedY)
                    {
                        if (yMap.Any(a => a.Key + 5 >= coord))
                            yMap[coord] = yIdCount - 1;
                        else
                        {
                            yMap[coord] = yIdCount;
                            yIdCount++;
                        }
                    }

                    foreach (var cell in finalLayout.CellRegionsList)
                    {
                        // Each cell becomes the region of interest on the already processed page,
                        // so its layout is read for that area alone.
                        page.RegionOfInterest = new Rect(cell.X, cell.Y, cell.Width, cell.Height);
                        
                        validator.Validate(page.RegionOfInterest);
                        if (!validator.IsValid)
                            throw new RecognizedAreaException(validator.Error);

                        // The cell text is the concatenation of accepted layout parts, and its
                        // confidence is the lowest accepted confidence.
                        var (text, confidence) = this.GetTextFromBlocks(page.Layout);

                        // The Y-cluster index and then the X-cluster index are passed positionally
                        // ahead of the cell geometry.
                        var tableCellElement = new IdpTableCellElement(
                            yMap[cell.Y],
                            xMap[cell.X],
                            x: cell.X,
                            y: cell.Y,
                            width: cell.Width,
                            height: cell.Height,
                            text: text,
                            confidence: confidence
                        );
                        tableElementResult.Cells.Add(tableCellElement);
                    }

                    res.Add(tableElementResult);
                }
            }

            return res;
        }

        /// <summary>
        /// Walks the Tesseract layout tree from blocks down through paragraphs, lines and words to
        /// symbols. A node with a bounding box is taken whole when its text is non-empty and its
        /// confidence is above 50, and symbols are always taken; otherwise the walk descends one
        /// level. Nodes without a bounding box are skipped.
        /// </summary>
        private (string text, float confidence) GetTextFromBlocks<T>(IEnumerable<T> blocks) where T : IEnumerator<TesseractOCR.Layout.EnumeratorBase>
        {
            var cellTextBuilder = new StringBuilder();
            var confidenceRecords = new List<float>();

            foreach (var block in blocks)
            {
                if (block is TesseractOCR.Layout.EnumeratorBase enumeratorBase && enumeratorBase.BoundingBox.HasValue)
                    if (!string.IsNullOrEmpty(enumeratorBase.Text) && enumeratorBase.Confidence > 50 || block is TesseractOCR.Layout.Symbol)
                    {
                        cellTextBuilder.Append(enumeratorBase.Text);
                        confidenceRecords.Add(enumeratorBase.Confidence);
                    }
                    else
                    {
                        (string text, float confidence) child;
                        switch (block)
                        {
                            // Descending appends the text of the child collection and continues
                            // with later blocks, paragraphs, lines or words at this level.
                            case TesseractOCR.Layout.Block tBlock:
                                child = GetTextFromBlocks(tBlock.Paragraphs);
                                break;
                            case TesseractOCR.Layout.Paragraph paragraph:
                                child = GetTextFromBlocks(paragraph.TextLines);
                                break;
                            case TesseractOCR.Layout.TextLine textLine:
                                child = GetTextFromBlocks(textLine.Words);
                                break;
                            case TesseractOCR.Layout.Word word:
                                child = GetTextFromBlocks(word.Symbols);
                                break;
                            default:
                                throw new ArgumentException($"{block.GetType().Name} is not expected");
                        }
                        cellTextBuilder.Append(child.text);
                        // A child's confidence counts only when it produced text, so empty
                        // subtrees do not drag the minimum down to 0.
                        if (!string.IsNullOrEmpty(child.text))
                            confidenceRecords.Add(child.confidence);
                    }
            }

            // The minimum means one weak part decides the cell: parts at 90 and 62 give 62, and no
            // parts give 0.
            return (cellTextBuilder.ToString(), confidenceRecords.Any() ? confidenceRecords.Min() : 0);
        }

        /// <summary>
        /// Detects a ruled table inside the element's area. It sets the caller's image ROI and
        /// leaves it set, inverts and binarizes, extracts vertical and horizontal lines by
        /// morphology, combines them into a grid mask and takes contour bounding boxes. It returns
        /// null when nothing table-like is found.
        /// </summary>
        public IdpTableLayout GetTableLayout(Image<Bgr, byte> cvImage, IdpTablePropsElement tableElement)
        {
            // 1. Using EmguCV to recognize rows and columns borders
            cvImage.ROI = new System.Drawing.Rectangle(tableElement.X, tableElement.Y, tableElement.Width, tableElement.Height);
            using var binaryImg = GetBinaryImage(cvImage);

            // The line kernel is one hundredth of the area width, at least 1: a 450-pixel area
            // gives 4.
            var kernelLen = Math.Max(1, binaryImg.Width / 100);
            using var vertical = GetLines(binaryImg, new System.Drawing.Size(1, kernelLen));
            using var horizontal = GetLines(binaryImg, new System.Drawing.Size(kernelLen, 1));

            using var grid = GetGridMask(vertical, horizontal);
            var contours = FindContours(grid);

            if (!contours.Any())
                return null;

            // 2. Remove noise: small areas and grid lines
            var meanWidth = (int)contours.Average(r => r.Width);
            var meanHeight = (int)contours.Average(r => r.Height);
            var meanArea = meanWidth * meanHeight;
            var tablesBorders = contours
                .Where(r => r.Width * r.Height > 3 * meanArea && r.Width != grid.Width && r.Height != grid.Height)
                .ToList();

            if (!tablesBorders.Any())
                return null;

            // 3. Create table region grid
            var tablesCellsByTableBorder = tablesBorders.ToDictionary(tb => tb, tb => new List<System.Drawing.Rectangle>());
            // Each remaining contour goes to the first table that contains it, shifted by the
            // element offset from ROI coordinates into full-image coordinates.
            foreach (var cell in contours.Except(tablesBorders))
            {
                foreach (var table in tablesBorders)
                {
                    if (table.Contains(cell))
                    {
                        tablesCellsByTableBorder[table]
                            .Add(new System.Drawing.Rectangle(
                                cell.X + tableElement.X,
                                cell.Y + tableElement.Y,
                                cell.Width,
                                cell.Height));
                        break;
                    }
                }
            }

            // 4. Select the main table
            var max = tablesCellsByTableBorder
                .OrderByDescending(kv => kv.Value.Count)
                .FirstOrDefault(x => x.Value.Count > 0);
            if (max.Value == null || max.Value.Count == 0)
                return null;

            // Columns are cells grouped by X, named Column 1 to n in X order, each as wide as its
            // widest cell; row heights are taken by Y in the same way.
            var columns = GroupByCoordinate(max.Value, r => r.X)
                .Select((g, i) => new IdpTableColumnPropsElement($"Column {i + 1}", g.Max(r => r.Width)))
                .ToList();
            var rowHeights = GroupByCoordinate(max.Value, r => r.Y)
                .Select(group => group.Max(r => r.Height))
                .ToList();

            // Both the region and the cells are returned in full-image coordinates.
            return new IdpTableLayout(new System.Drawing.Rectangle(
                    max.Key.X + tableElement.X,
                    max.Key.Y + tableElement.Y,
                    max.Key.Width,
                    max.Key.Height), 
                max.Value, rowHeights, columns);
        }

        /// <summary>
        /// Builds the cell grid purely from template values. Explicit RowHeights are used when
        /// present; otherwise rows repeat RowHeight, or 30 when it is not positive. Height 95 with
        /// RowHeight 0 gives 95/30 = 3 rows of 30.
        /// </summary>
        private IdpTableLayout BuildTableLayout(IdpTablePropsElement tableElement, List<System.Drawing.Rectangle> detectedCells = null)
        {
            var tableRegion = new System.Drawing.Rectangle(tableElement.X, tableElement.Y, tableElement.Width, tableElement.Height);
            var columns = tableElement.Columns;
            var padding = tableElement.Padding;

            // Prepare row heights: prefer explicit RowHeights if present, otherwise create reasonable rows.
            List<int> rowHeights;
            if (tableElement.RowHeights != null && tableElement.RowHeights.Any())
            {
                rowHeights = tableElement.RowHeights.ToList();
            }
            else
            {
                int estimatedRows = (tableElement.RowHeight > 0) ? tableElement.RowHeight : 30;
                int rows = (columns != null && columns.Count > 0) ?
                           Math.Max(1, tableElement.Height / estimatedRows) :
                           1;
                rowHeights = Enumerable.Repeat(estimatedRows, rows).ToList();
            }

            // Combine columns and rows for final layout
            var allCells = new List<System.Drawing.Rectangle>();
            var currentY = tableElement.Y;
            foreach (var rh in rowHeights)
            {
                var currentX = tableElement.X;
                foreach (var col in columns)
                {
                    // Cells are inset by padding on every side and added row by row: a 100-wide
                    // column with padding 2 yields a cell at X+2 that is 96 wide.
                    var cellRect = new System.Drawing.Rectangle(
                        currentX + padding,
                        currentY + padding,
                        col.Width - 2 * padding,
                        rh - 2 * padding
                    );
                    allCells.Add(cellRect);
                    currentX += col.Width;
                }
                currentY += rh;
            }

            // The column list is returned empty; GetTableElements uses only the region and the
            // cells.
            return new IdpTableLayout(tableRegion, allCells, rowHeights, new List<IdpTableColumnPropsElement>());
        }

        private IdpTextElement GetAiElements(IdpAiResponse result, int x1, int y1, int width, int height, float confidence, string name)
        {
            // The element keeps the region geometry, confidence and AI result, with an empty text.
            return new IdpTextElement(x1, y1, width, height, "", confidence, result.IdpAiResult)
            {
                Name = name
            };
        }

        private string ConvertDictionaryToString(Dictionary<string, string> dictionary)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var kvp in dictionary)
            {
                // AppendLine plus the explicit newline leaves a blank line after each "key:
                // value;" pair.
                sb.AppendLine($"{kvp.Key}: {kvp.Value};\n");
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// Inverse binary threshold at 128, applied per channel: channel values up to 128 become
        /// 255 and brighter ones 0, which makes dark ink the white foreground that the morphology
        /// works on.
        /// </summary>
        private static Image<Bgr, byte> GetBinaryImage(Image<Bgr, byte> src)
        {
            var monoImg = src.Clone();
            CvInvoke.Threshold(src, monoImg, 128, 255, ThresholdType.BinaryInv);
            return monoImg;
        }

        /// <summary>
        /// Three erosions then three dilations with a line-shaped kernel keep only runs at least as
        /// long as the kernel along that axis, which removes text strokes. The returned clone is
        /// owned by the caller.
        /// </summary>
        private static Image<Bgr, byte> GetLines(Image<Bgr, byte> src, System.Drawing.Size kernelSize)
        {
            var structuringElement = CvInvoke.GetStructuringElement(ElementShape.Rectangle, kernelSize, new System.Drawing.Point(-1, -1));
            var eroded = src.Clone();
            CvInvoke.Erode(src, eroded, structuringElement, new System.Drawing.Point(-1, -1), 3, BorderType.Reflect101, default);
            CvInvoke.Dilate(eroded, eroded, structuringElement, new System.Drawing.Point(-1, -1), 3, BorderType.Reflect101, default);
            return eroded;
        }

        /// <summary>
        /// Averaging the two masks puts a line pixel from either mask near 128, above 80, so after
        /// inversion lines turn black and cell interiors white, and the contours then trace the
        /// cells.
        /// </summary>
        private static Image<Bgr, byte> GetGridMask(Image<Bgr, byte> vertical, Image<Bgr, byte> horizontal)
        {
            var grid = vertical.Clone();
            CvInvoke.AddWeighted(vertical, 0.5, horizontal, 0.5, 0.0, grid);
            CvInvoke.Threshold(grid, grid, 80, 255, ThresholdType.BinaryInv);
            return grid;
        }
        /// <summary>
        /// Ccomp retrieves outer and hole contours in two levels, and all of their bounding boxes
        /// are returned in ROI-relative coordinates.
        /// </summary>
        private static List<System.Drawing.Rectangle> FindContours(Image<Bgr, byte> mask)
        {
            using var contoursVec = new VectorOfVectorOfPoint();
            using var hierarchy = new Mat();
            using var grayMask = new Mat();
            CvInvoke.CvtColor(mask, grayMask, ColorConversion.Bgr2Gray);
            CvInvoke.FindContours(grayMask, contoursVec, hierarchy, RetrType.Ccomp, ChainApproxMethod.ChainApproxSimple, default);
            return Enumerable.Range(0, contoursVec.Size)
                .Select(i => CvInvoke.BoundingRectangle(contoursVec[i]))
                .ToList();
        }

        /// <summary>
        /// Rectangles are visited in coordinate order, and each joins the first group whose first
        /// member is closer than the tolerance. Unlike the chained xMap, 10, 14, 18 form the groups
        /// {10,14} and {18}.
        /// </summary>
        private static List<List<System.Drawing.Rectangle>> GroupByCoordinate(List<System.Drawing.Rectangle> rects, Func<System.Drawing.Rectangle, int> coordSelector, int tolerance = 5)
        {
            var groups = new List<List<System.Drawing.Rectangle>>();

            foreach (var r in rects.OrderBy(coordSelector))
            {
                bool added = false;
                foreach (var group in groups)
                {
                    if (Math.Abs(coordSelector(group[0]) - coordSelector(r)) < tolerance)
                    {
                        group.Add(r);
                        added = true;
                        break;
                    }
                }
                if (!added)
                    groups.Add(new List<System.Drawing.Rectangle> { r });
            }

            return groups;
        }
    }
}
