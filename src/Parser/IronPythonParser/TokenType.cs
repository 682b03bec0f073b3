namespace Editor.Parser.IronPythonParser {
    enum TokenType {
        identifier,
        integer,
        hexinteger,
        octinteger,
        /// <summary>A point float: 1.5, .5, 1.</summary>
        floatnumber1,
        /// <summary>An exponent float: 1e5, 1.5e-3</summary>
        floatnumber2,
        /// <summary>An imaginary number: 1j, 1.5j</summary>
        floatnumber3,
        /// <summary>'...'</summary>
        shortstring1,
        /// <summary>"..."</summary>
        shortstring2,
        /// <summary>'''...'''</summary>
        longstring1,
        /// <summary>"""..."""</summary>
        longstring2,
        /// <summary>A ''' string still open at the end of the text.</summary>
        longstring3,
        /// <summary>A """ string still open at the end of the text.</summary>
        longstring4,
        /// <summary>The closing part of a string that was open before the text, up to '''.</summary>
        longstring5,
        /// <summary>The closing part of a string that was open before the text, up to """.</summary>
        longstring6,
        dot,
        parenOpen,
        parenClose,
        bracketOpen,
        bracketClose,
        braceOpen,
        braceClose,
        whitespace,
        newline,
        comment,
        /// <summary>An operator or a delimiter other than the ones above.</summary>
        symbol,
        /// <summary>Any other character.</summary>
        other
    }
}
