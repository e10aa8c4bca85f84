/*
 * A supplier file stored as a MongoDB document: BsonId makes Id the _id, and BsonRepresentation
 * stores the string as an ObjectId, so a non-null Id must be a valid ObjectId string.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace JalnoVo.Shared
{
    public class SuppliersFile
    {
        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string Id { get; set; }
        public string NombreArchivo { get; set; }
        public string RutaArchivo { get; set; }
        public string RutaUrlArchivo { get; set; }
        public string IdProveedor { get; set; }
        public int IdCategoria { get; set; }
        public int IdEstado { get; set; }
        public string Unidad { get; set; }
    }
}
