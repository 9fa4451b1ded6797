// The site's own client helpers: $.notifyBar shows a message bar at the top of the page for a while
// (the pages register it for their error and info messages).
(function ($) {
    $.notifyBar = function (options) {
        var bar = $('<div class="notify-bar"></div>').addClass(options.cls || 'nfb-info').html(options.html || '');
        bar.on('click', function () { bar.remove(); });
        $('body').append(bar);
        setTimeout(function () { bar.fadeOut(400, function () { bar.remove(); }); }, options.delay || 3000);
    };
})(jQuery);
