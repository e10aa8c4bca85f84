using System.Collections.Generic;
using System.IO;

namespace JalnoVo.Shared
{
    public class Inifile
    {
        Dictionary<string, string> diccionario = new Dictionary<string, string>();

        string _archivo;
        
        private string ComentLimit;

        /// <summary>
        /// The file is read once, here, when the constructor assigns the path; later changes to the
        /// file are not seen unless the path is assigned again.
        /// </summary>
        public Inifile(string archivo, string comentLimit = ";")
        {
            ComentLimit = comentLimit;
            elarchivo = archivo;
        }

        /// <summary>
        /// Setting this clears the keys read before, and the path to null when the file does not
        /// exist, and mostrar then finds no keys. Setting it again on the same instance re-reads
        /// the file.
        /// </summary>
        public string elarchivo
        {
            get
            {
                return _archivo;
            }
            set
            {
                _archivo = null;
                diccionario.Clear();
                if (File.Exists(value))
                {
                    _archivo = value;
                    using (StreamReader leer = File.OpenText(_archivo))
                    {
                        string linea;

                        //clear the section
                        string seccion = "";
                        string opcionvar = "";

                        string clave = "";
                        string valor = "";

                        // Each key is "section-option", e.g. "Db-Server" for the line "Server = x"
                        // under "[Db]". Lines before the first section header are skipped, because
                        // seccion is still empty.
                        while ((linea = leer.ReadLine()) != null)
                        {
                            // Empty lines are skipped, but a line of only spaces is not, and it
                            // falls through with no section header or "=", so it adds nothing.
                            if (linea.Length == 0) continue;

                            // A null or empty comment prefix turns comment skipping off, since
                            // StartsWith("") would be true for every line.
                            if (string.IsNullOrEmpty(ComentLimit))
                            {

                            }
                            else
                            {
                                if (linea.StartsWith(ComentLimit)) continue;
                            }

                            //get the section name
                            if (linea.StartsWith("[") && linea.Contains("]"))
                            {
                                int indiceComenta = linea.IndexOf(']');
                                // Takes the text between the first "[" and the first "]", so "[ Db
                                // ]" gives "Db". A "]" that is the second character gives an empty
                                // name, and that line's keys are then skipped.
                                seccion = linea.Substring(1, indiceComenta - 1).Trim();
                                // Resets the option so a header line does not re-add the option
                                // from the line before under the new section.
                                opcionvar = "";
                            }

                            // Splits at the first "=", so a value may itself contain "=": "a=b=c"
                            // gives option "a" and value "b=c".
                            if (linea.Contains("="))
                            {
                                int indiceComenta = linea.IndexOf('=');
                                opcionvar = linea.Substring(0, indiceComenta).Trim();
                                valor = linea.Substring(indiceComenta + 1).Trim();

                                //remove any quotes around the element
                                if (valor.Length > 1 && valor.StartsWith("\"") && valor.EndsWith("\""))
                                {
                                    // Strips one pair of outer quotes: "\"x\"" becomes "x". A
                                    // value that is a single quote character is kept as it is.
                                    valor = valor.Substring(1, valor.Length - 2);
                                }
                            }

                            //add to dictionary if everything is read properly
                            if (seccion != "" && opcionvar != "")
                            {
                                clave = seccion + "-" + opcionvar;
                                diccionario.Add(clave, valor);
                                // Cleared so a following line without "=" does not add this option again.
                                opcionvar = "";
                            }
                        }
                    }
                }
            }
        }

        #region Logica de Negocio

        /// <summary>
        /// Throws KeyNotFoundException when the section-option pair was not read. The key is
        /// case-sensitive.
        /// </summary>
        public string mostrar(string seccion, string dato)
        {
            string clave = seccion + "-" + dato;
            return diccionario[clave];
        }

        #endregion

    }
}
