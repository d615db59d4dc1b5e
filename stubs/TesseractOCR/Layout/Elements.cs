// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): the layout levels
// of a page (blocks, paragraphs, text lines, words, symbols) and their collections. Enumerating a
// collection yields one element object moved from element to element (its own enumerator).

using System.Collections;
using TesseractOCR.Interop;

namespace TesseractOCR.Layout;

public sealed class Blocks : IEnumerable<Block>
{
    private readonly IntPtr _engineHandle;

    internal Blocks(IntPtr engineHandle)
    {
        _engineHandle = engineHandle;
    }

    /// <summary>
    /// A new iterator over the recognized page; it is freed when the enumeration is disposed.
    /// </summary>
    public IEnumerator<Block> GetEnumerator() => new Block(TessApi.TessBaseAPIGetIterator(_engineHandle));

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class Block : EnumeratorBase, IEnumerator<Block>
{
    private bool _disposed;

    internal Block(IntPtr resultIterator) : base(resultIterator, Constants.Level.Block, null)
    {
    }

    public Paragraphs Paragraphs => new(ResultIterator);

    public Block Current => this;

    object IEnumerator.Current => this;

    public bool MoveNext() => MoveNextElement();

    public void Reset() => throw new NotSupportedException();

    public void Dispose()
    {
        if (ResultIterator != IntPtr.Zero && !_disposed)
        {
            TessApi.TessResultIteratorDelete(ResultIterator);
            _disposed = true;
        }
    }
}

public sealed class Paragraphs : IEnumerable<Paragraph>
{
    private readonly IntPtr _resultIterator;

    internal Paragraphs(IntPtr resultIterator)
    {
        _resultIterator = resultIterator;
    }

    public IEnumerator<Paragraph> GetEnumerator() => new Paragraph(_resultIterator);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class Paragraph : EnumeratorBase, IEnumerator<Paragraph>
{
    internal Paragraph(IntPtr resultIterator) : base(resultIterator, Constants.Level.Paragraph, Constants.Level.Block)
    {
    }

    public TextLines TextLines => new(ResultIterator);

    public Paragraph Current => this;

    object IEnumerator.Current => this;

    public bool MoveNext() => MoveNextElement();

    public void Reset() => throw new NotSupportedException();

    public void Dispose()
    {
    }
}

public sealed class TextLines : IEnumerable<TextLine>
{
    private readonly IntPtr _resultIterator;

    internal TextLines(IntPtr resultIterator)
    {
        _resultIterator = resultIterator;
    }

    public IEnumerator<TextLine> GetEnumerator() => new TextLine(_resultIterator);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class TextLine : EnumeratorBase, IEnumerator<TextLine>
{
    internal TextLine(IntPtr resultIterator) : base(resultIterator, Constants.Level.TextLine, Constants.Level.Paragraph)
    {
    }

    public Words Words => new(ResultIterator);

    public TextLine Current => this;

    object IEnumerator.Current => this;

    public bool MoveNext() => MoveNextElement();

    public void Reset() => throw new NotSupportedException();

    public void Dispose()
    {
    }
}

public sealed class Words : IEnumerable<Word>
{
    private readonly IntPtr _resultIterator;

    internal Words(IntPtr resultIterator)
    {
        _resultIterator = resultIterator;
    }

    public IEnumerator<Word> GetEnumerator() => new Word(_resultIterator);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class Word : EnumeratorBase, IEnumerator<Word>
{
    internal Word(IntPtr resultIterator) : base(resultIterator, Constants.Level.Word, Constants.Level.TextLine)
    {
    }

    public Symbols Symbols => new(ResultIterator);

    public Word Current => this;

    object IEnumerator.Current => this;

    public bool MoveNext() => MoveNextElement();

    public void Reset() => throw new NotSupportedException();

    public void Dispose()
    {
    }
}

public sealed class Symbols : IEnumerable<Symbol>
{
    private readonly IntPtr _resultIterator;

    internal Symbols(IntPtr resultIterator)
    {
        _resultIterator = resultIterator;
    }

    public IEnumerator<Symbol> GetEnumerator() => new Symbol(_resultIterator);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class Symbol : EnumeratorBase, IEnumerator<Symbol>
{
    internal Symbol(IntPtr resultIterator) : base(resultIterator, Constants.Level.Symbol, Constants.Level.Word)
    {
    }

    public Symbol Current => this;

    object IEnumerator.Current => this;

    public bool MoveNext() => MoveNextElement();

    public void Reset() => throw new NotSupportedException();

    public void Dispose()
    {
    }
}
