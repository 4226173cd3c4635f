// Tells the host window when the page's video enters or leaves full screen.
document.addEventListener('fullscreenchange', () => {
    const msg = document.fullscreenElement ? 'enterFullscreen' : 'exitFullscreen';
    if (window.chrome && window.chrome.webview) window.chrome.webview.postMessage(msg);
    else if (window.CefSharp) window.CefSharp.PostMessage(msg);
});
