/*
 * Tests for Inifile, which turns an INI text file into values looked up by section and option
 * through mostrar. Each test writes its content to a temporary file, builds an Inifile from it,
 * and checks the values it returns and the KeyNotFoundException thrown for keys it does not hold.
 */
using System.Collections.Generic;
using System.IO;
using JalnoVo.Shared;
using Xunit;

namespace JalnoVo.Tests
{
    public class InifileTests
    {
        /// <summary>
        /// The temp file is deleted in finally, even if the constructor throws. The returned object
        /// is used after the file is gone, so these tests depend on Inifile reading everything
        /// while it is being constructed.
        /// </summary>
        private static Inifile Leer(string contenido)
        {
            var archivo = Path.GetTempFileName();
            File.WriteAllText(archivo, contenido);
            try { return new Inifile(archivo); }
            finally { File.Delete(archivo); }
        }

        [Fact]
        public void LasClavesSonSeccionOpcionYLosValoresSeRecortan()
        {
            var ini = Leer("suelta=1\n[ CONN ]\nservidor = 127.0.0.1,1433 \n[BD]\nauth=Auth.Data\n");
            Assert.Equal("127.0.0.1,1433", ini.mostrar("CONN", "servidor"));
            Assert.Equal("Auth.Data", ini.mostrar("BD", "auth"));
            // Lo que está antes de la primera sección no se lee.
            Assert.Throws<KeyNotFoundException>(() => ini.mostrar("", "suelta"));
        }

        [Fact]
        public void SeSaltanComentariosYLineasSinIgualYSeCortaEnElPrimerIgual()
        {
            // Una línea de espacios o sin "=" después de una clave no la vuelve a agregar.
            var ini = Leer("[A]\n;x=comentario\nclave=b=c\n   \nsin igual\ncomillas=\"con espacio \"\n");
            // The line is split at the first "=" only, so "clave=b=c" keeps "b=c" as its value.
            Assert.Equal("b=c", ini.mostrar("A", "clave"));
            // The surrounding quotes are removed, but the space inside them is kept.
            Assert.Equal("con espacio ", ini.mostrar("A", "comillas"));
            // A line starting with ";" is skipped, so ";x" never becomes a key.
            Assert.Throws<KeyNotFoundException>(() => ini.mostrar("A", ";x"));
        }

        [Fact]
        public void UnaClaveQueFaltaOUnArchivoQueNoExisteLanzan()
        {
            var ini = Leer("[A]\nclave=1\n");
            // Section lookup is case sensitive: "a" does not find "[A]".
            Assert.Throws<KeyNotFoundException>(() => ini.mostrar("a", "clave"));
            var sinArchivo = new Inifile(Path.Combine(Path.GetTempPath(), "no-existe-jalnovo.ini"));
            // A missing file does not make the constructor throw. It leaves elarchivo null, and
            // every lookup then throws.
            Assert.Null(sinArchivo.elarchivo);
            Assert.Throws<KeyNotFoundException>(() => sinArchivo.mostrar("A", "clave"));
        }
    }
}
