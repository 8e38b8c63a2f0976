// The functions the pages call through IJSRuntime.
function base64ToBlob(base64, type) {
    const bytes = Uint8Array.from(atob(base64), c => c.charCodeAt(0));
    return new Blob([bytes], { type: type });
}

function typeOf(fileName) {
    return fileName && fileName.toLowerCase().endsWith('.pdf') ? 'application/pdf' : 'text/html';
}

window.jsOpenIntoNewTab = (fileName, base64) => {
    window.open(URL.createObjectURL(base64ToBlob(base64, typeOf(fileName))), '_blank');
};

window.jsDownloadFile = (fileName, bytes) => {
    const link = document.createElement('a');
    link.href = URL.createObjectURL(new Blob([bytes], { type: typeOf(fileName) }));
    link.download = fileName;
    link.click();
};

window.getCoords = () => new Promise(resolve => {
    if (!navigator.geolocation) { resolve(''); return; }
    navigator.geolocation.getCurrentPosition(p => resolve(p.coords.latitude + ',' + p.coords.longitude), () => resolve(''));
});
