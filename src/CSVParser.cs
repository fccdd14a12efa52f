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
            string[] doc=null;
            string heaalph = "";

            while (!parser.EndOfData)
            {
                Dictionary<string, string> aline = new Dictionary<string, string>();
                if (init == true)
                {
                    doc = parser.ReadFields();
                    init = false;
                }
                else
                {
                    int f = 0;
                    string[] column = parser.ReadFields();
                    foreach (var val in column)
                    {
                        // Every row is indexed against the header, so a row with more fields than
                        // the header throws an index error here.
                        if (doc[f]== "")
                        {
                            f++;
                            continue;
                        }

                        
                        string rep = val;
                        rep = rep.Replace("\r\n", "n");
                        rep = rep.Replace(" ", "_");
                        if (f == 0)
                        {
                            heaalph = rep;
                        }
                        aline.Add(doc[f], rep);
                        f++;
                    }
                    // Dictionary.Add throws if two rows share the same first field.
                    alldata.Add(heaalph, aline);
                }

                
            }
        }

        return alldata;
    }
}
