/*
 * Reads a Shift_JIS comma-separated file into a table keyed by each row's first field. The first
 * row is a header that names the columns. Each later row becomes a map from header name to cell
 * text, with line breaks inside a cell replaced by "n" and spaces by underscores. Columns whose
 * header is empty are left out of every row.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;
using System.Text;
class CSVParser
{
    public Dictionary<string, Dictionary<string, string>> parser(string filename)
    {
        Dictionary<string, Dictionary<string, string>> alldata = new Dictionary<string, Dictionary<string, string>>();

        using (TextFieldParser parser = new TextFieldParser(filename, Encoding.GetEncoding("Shift_JIS")))
        {
            parser.TextFieldType = FieldType.Delimited;
            parser.SetDelimiters(",");
            bool init=true;
            string[] header=null;
            string rowKey = "";

            while (!parser.EndOfData)
            {
                Dictionary<string, string> aline = new Dictionary<string, string>();
                if (init == true)
                {
                    header = parser.ReadFields();
                    init = false;
                }
                else
                {
                    int f = 0;
                    string[] column = parser.ReadFields();
                    foreach (var val in column)
                    {
                        // Fields beyond the header have no column name and are left out.
                        if (f >= header.Length) break;

                        string rep = val;
                        rep = rep.Replace("\r\n", "n");
                        rep = rep.Replace(" ", "_");
                        if (f == 0)
                        {
                            rowKey = rep;
                        }

                        if (header[f]== "")
                        {
                            f++;
                            continue;
                        }

                        aline[header[f]] = rep;
                        f++;
                    }
                    // A later row with the same first field takes the place of the earlier one.
                    alldata[rowKey] = aline;
                }

                
            }
        }

        return alldata;
    }
}
