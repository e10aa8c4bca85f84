window.utilidades = {
    mostrarMensaje: function (titulo, mensaje, tipo) {
        return Swal.fire(titulo, mensaje, tipo);
    },
    confirmar: async function (titulo, mensaje, tipo, modo) {
        const resultado = await Swal.fire({
            title: titulo,
            text: mensaje,
            icon: tipo,
            showCancelButton: modo === 0,
            confirmButtonText: modo === 0 ? 'Confirmar' : 'Aceptar',
            cancelButtonText: 'Cancelar'
        });
        return resultado.isConfirmed === true;
    },
    guardarComo: function (nombreArchivo, archivo) {
        const bytes = typeof archivo === 'string'
            ? Uint8Array.from(atob(archivo), c => c.charCodeAt(0))
            : archivo;
        const url = URL.createObjectURL(new Blob([bytes], { type: 'application/octet-stream' }));
        const enlace = document.createElement('a');
        enlace.href = url;
        enlace.download = nombreArchivo;
        document.body.appendChild(enlace);
        enlace.click();
        enlace.remove();
        URL.revokeObjectURL(url);
    }
};
